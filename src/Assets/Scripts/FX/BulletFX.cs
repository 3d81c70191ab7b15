/*
 * Fires pooled bullets along a line and plays muzzle and impact effects. Callers set the line with
 * SetLine, may bind the next bullet to a target with SetNextID, then call SetActive(true), which
 * fires the slot at m_currentBullet and advances through BulletCount slots in turn. Update moves
 * each bullet in flight and calls Explode when one arrives. On a hit, Explode plays the end
 * explosion and audio and calls the FiringSystem and LinecastWeapon callbacks. The component
 * disables itself once no bullet is moving, both explosions are empty and the start audio has
 * finished.
 */
using UnityEngine;

public class BulletFX : GraphicFX
{
    public int BulletCount = 15;
    public float BulletHalfZLength = 6;
    public float Speed = 3000;
    public float StartSpeed = 250;

    private Transform m_bulletTemplate;
    private Bullet[] m_bullets;
    /// <summary>
    /// Next pool slot to fire; it wraps to 0, so with 15 bullets the 16th shot reuses slot 0 even
    /// if that bullet is still flying.
    /// </summary>
    private int m_currentBullet;
	private ParticleSystem m_startExplosion;
    private ParticleSystem m_endExplosion;
    private bool m_hit;
    /// <summary>
    /// Hit flag for each slot, captured at fire time because m_hit is overwritten by the next
    /// SetLine.
    /// </summary>
    private bool[] m_bulletHit;
    public float Acceleration;
    private Vector3 m_startPosition;
    private Vector3 m_endPosition;
    private Vector3 m_relEndPosition;

    private float m_moveLerp;

    private AudioSourceController m_startAudio;
    private AudioSourceController m_endAudio;

    /// <summary>
    /// Set by SetNextID and consumed by the next SetActive(true).
    /// </summary>
    private bool m_idSet = false;

    private FiringSystem m_firingSystem;

    public float InheritVel;
    /// <summary>
    /// Emitter position recorded in LateUpdate, used by Fire to measure the emitter's movement for
    /// inherited velocity.
    /// </summary>
    private Vector3 m_lastPosition;

    private LinecastWeapon m_linecastWeapon;
   
	private void Awake()
    {
        base.Awake();
		m_bullets = new Bullet[BulletCount];
        m_bulletHit = new bool[BulletCount];
        m_bulletTemplate = transform.Find("NormalGraphics/Bullet");
        m_startExplosion = transform.Find("ParticleSystems/StartExplosion").GetComponent<ParticleSystem>();
        m_endExplosion = transform.Find("ParticleSystems/EndExplosion").GetComponent<ParticleSystem>();
        m_endExplosion.gameObject.AddComponent<ParticleSystemAutoDisable>();
        for (int i = 0; i < BulletCount; i++)
        {
            m_bullets[i] = new Bullet();
            m_bullets[i].Trans = (Transform)Instantiate(m_bulletTemplate);
            m_bullets[i].Speed = Speed;
            // Stored squared because Bullet compares it with squared distances.
            m_bullets[i].BulletHalfZLength = BulletHalfZLength * BulletHalfZLength;
            m_bullets[i].Acceleration = Acceleration;
            // Bullets live under m_fxWorld, so they fly on independently of the emitter.
            m_bullets[i].Trans.parent = m_fxWorld;
            m_bullets[i].Trans.localPosition = Vector3.zero;
            m_bullets[i].Trans.gameObject.SetActive(false);

        }
        m_startAudio = m_startExplosion.GetComponent<AudioSourceController>();
        m_endAudio = m_endExplosion.GetComponent<AudioSourceController>();
        SetActive(false,1);
	}
	
    private void Start()
    {
        base.Start();
        // The end explosion is moved under the FXWorld object, so impacts stay where they land
        // while the emitter moves.
        m_endExplosion.transform.parent = GameObject.Find("FXWorld").transform;
    }

	protected void Update()
	{
        base.Update();
        UpdateBullets();
	}

    void LateUpdate()
    {
        m_lastPosition = transform.position;
    }

    private void UpdateBullets()
    {
        // Any bullet not yet exploded counts as activity.
        bool activity =false;
        for (int bulletIndex = 0; bulletIndex < BulletCount; bulletIndex++)
        {
            if (!m_bullets[bulletIndex].Exploded)
            {
                m_bullets[bulletIndex].Update();
                activity = true;
                if (m_bullets[bulletIndex].Exploded)
                {
                    Explode(bulletIndex);
                }
            }
        }

        // The component switches itself off only when no bullet is moving, both explosions have no
        // particles and the start audio exists and has stopped.
        if(!activity && enabled && m_startExplosion.particleCount == 0 && m_endExplosion.particleCount == 0)
        {
            if(m_startAudio && !m_startAudio.IsPlaying)
            {
                enabled = false;
                SetActive(false);
            }
        }
    }

	public override void SetActive(bool _active)
    {
        if (_active)
        {
            // Let SetNextID decide how to set this.
            if (m_idSet)
            {
                // SetNextID already put a target on this slot, so its relative end point is
                // attached as well.
                m_idSet = false;
                m_bullets[m_currentBullet].RelativeEndPos = m_relEndPosition;
            }
            else
            {
                // Otherwise the target is cleared, since a reused slot may still hold the one from
                // an earlier shot.
                m_bullets[m_currentBullet].Target = null;
            }
 
            Fire();
            enabled = true;
            gameObject.SetActive(true);
            UpdateBullets();
        }
    }

    public void Fire ()
    {
        Vector3 inheritedVelocity = Vector3.zero;
        // With acceleration, the start speed adds the emitter's forward movement since the last
        // LateUpdate: StartSpeed 250, InheritVel 60 and 2 units moved give 370, clamped between
        // StartSpeed and Speed; with zero acceleration the bullet starts at full Speed.
        if (Acceleration != 0)
        {
            inheritedVelocity = transform.position - m_lastPosition;
            inheritedVelocity = Vector3.Project(inheritedVelocity, transform.forward);
        }
        // The hit flag is stored per slot before the index advances.
        m_bulletHit[m_currentBullet] = m_hit;
        m_bullets[m_currentBullet].Fire(m_startPosition, m_endPosition, Acceleration == 0f ? Speed : Mathf.Clamp(StartSpeed + InheritVel * inheritedVelocity.magnitude, StartSpeed, Speed));
        m_bullets[m_currentBullet].Trans.gameObject.SetActive(true);
        enabled = true;
        gameObject.SetActive(true);
        UpdateBullets();
        if (!m_startExplosion.gameObject.activeInHierarchy)
        {
            m_startExplosion.gameObject.SetActive(true);
            m_startExplosion.enableEmission = true;
        }
        m_currentBullet++;
        if (m_currentBullet >= BulletCount)
        {
            m_currentBullet = 0;
        }
        // Making them plop out a little from the ship.
        m_startExplosion.transform.position = m_startPosition;
        // The offset is added in the parent's local space after placing the effect at the world
        // start point.
        m_startExplosion.transform.localPosition += Vector3.forward * 0.3f;

        m_startExplosion.Play(true);
        if(SoundEnabled && m_startAudio != null)
        {
            m_startAudio.Play();
        }
    }

    public void Explode(int _bullet)
    {
        m_bullets[_bullet].Trans.gameObject.SetActive(false);
        // A miss only hides the bullet, and only a hit triggers the end explosion, audio and
        // callbacks.
        if(m_bulletHit[_bullet])
        {
            if (!m_endExplosion.gameObject.activeInHierarchy)
            {
                m_endExplosion.gameObject.SetActive(true);
                m_endExplosion.enableEmission = true;
            }
            m_endExplosion.transform.position = m_bullets[_bullet].EndPos;
            m_endExplosion.Play(true);
            if (SoundEnabled && m_endAudio != null)
            {
                m_endAudio.Play();
            }

            if (m_linecastWeapon)
            {
                m_linecastWeapon.EndAudio(m_bullets[_bullet].EndPos);
            }

            if (m_firingSystem)
            {
                m_firingSystem.UpdateHit(m_bullets[_bullet].Target, m_bullets[_bullet].EndPos);
            }
        }
    }

    public override void SetLine(Vector3 _end, bool _hitPoint)
    {
        m_startPosition = transform.position;
        m_endPosition = _end;
        m_hit = _hitPoint;
    }

    public void SetNextID(int _id, Vector3 _relEnd)
    {
        // The target is put on the current slot at once, so this must be called before the
        // SetActive(true) that fires that slot.
        m_bullets[m_currentBullet].Target = ConnectedShipList.GetTargetableObjectFromID(_id);
        m_relEndPosition = _relEnd;
        m_idSet = true;       
    }

    public FiringSystem FiringSys
    {
        get
        {
            return m_firingSystem;
        }
        set
        {
            m_firingSystem = value;
        }
    }

    public LinecastWeapon LinecastWeapon
    {
        get
        {
            return m_linecastWeapon;
        }
        set
        {
            m_linecastWeapon = value;
        }
    }
}
