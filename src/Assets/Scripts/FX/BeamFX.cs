/*
 * Drives a beam weapon effect made of line renderers stretched to a target point, an optional ray
 * particle system scaled along the beam, a muzzle shot effect, and impact explosions with start
 * and end audio. Awake looks up the child objects by path and switches the effect off. The owner
 * calls SetLine with the target point, which aims the object, stretches the lines, records the
 * squared reach, and starts or stops the impact effects as the hit state changes. SetActive starts
 * and stops the shot, ray and audio when activation changes. LateUpdate trims ray particles past
 * the reach and rescales the ray to the current length. Once the effect is inactive, LateUpdate
 * also deactivates each particle object after its particles have died out.
 */
using UnityEngine;

public class BeamFX : GraphicFX
{
    public bool SimulateRayOnFire = true;

    public float RayStartParticlesPerUnit = 1;
    public float EndShotLife = 0.5f;
    public float EndExplosionLife = 0.3f;

    public bool SimulateAtOriginalLife = false;

    /// <summary>
    /// Beam length in local units, computed in SetLine; it sets the ray scale, the ray emission
    /// rate and each line's UV distance.
    /// </summary>
    private float m_distToTarget;

    /// <summary>
    /// Hit state from the previous SetLine call, kept so a change between hitting and missing can
    /// be detected.
    /// </summary>
    private bool m_hitting = false;

    protected LineRenderer[] m_lines;
    protected LineRendererUV[] m_lineUVs;
    protected ParticleSystem m_ray;
    /// <summary>
    /// Ray length applied on the previous LateUpdate, used to shift live particles when the length
    /// changes.
    /// </summary>
    private float m_lastRayScale;
    protected ParticleSystem m_shot;
    protected ParticleSystem m_explosion;
    protected ParticleSystem m_explosionHit;
    /// <summary>
    /// Set once the impact effects have been stopped for a miss, so SetLine does not stop them and
    /// the end audio again on every call; cleared when the hit state changes.
    /// </summary>
    protected bool m_explosionHitToggle;
    /// <summary>
    /// Squared reach past which ray particles are cut, set by SetMaxDistance as the squared
    /// distance minus 5.
    /// </summary>
    protected float m_maxDistanceSqr;
    protected float m_originalLifeTime = 0;
    protected bool m_simulateNextFrame = false;

    protected AudioSourceController m_startAudio;
    protected AudioSourceController m_endAudio;
	
	protected void Awake()
    {
        base.Awake();
		
        // The LineRendererUV for each line sits at the same index; entries may be null and SetLine
        // skips them.
        m_lines = m_normalGraphics.GetComponentsInChildren<LineRenderer>();
        m_lineUVs = new LineRendererUV[m_lines.Length];
        for(int i = 0; i < m_lineUVs.Length; i++)
        {
            m_lineUVs[i] = m_lines[i].GetComponent<LineRendererUV>();
        }

        // The ray is optional and every later use checks m_ray first, while the shot and both
        // explosion paths must exist for the GetComponent calls to succeed.
        Transform t = transform.Find("RayParent/RayStart");
        if(t)
        {
            m_ray = t.GetComponent<ParticleSystem>();
        }
        m_shot = transform.Find("ParticleSystems/RayShot").GetComponent<ParticleSystem>();
        m_explosion = transform.Find("ParticleSystems/Explosion").GetComponent<ParticleSystem>();
        m_explosionHit = transform.Find("ExplosionHit").GetComponent<ParticleSystem>();

        m_startAudio = m_shot.GetComponent<AudioSourceController>();
        m_endAudio = m_explosionHit.GetComponent<AudioSourceController>();
		
        SetActive(false);
        if(m_ray)
        {
            m_ray.enableEmission = true;
        }
    }

    void Update()
    {
        if(PosFollow)
        {
            transform.position = PosFollow.position;
        }
    }

    void LateUpdate()
    {
        // Particles past the squared reach with more than 0.1 seconds of life left get zero
        // lifetime, so the ray does not reach beyond a target that has come closer.
        if (m_ray && m_ray.particleCount >= 0)
        {
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_ray.particleCount];
            int amt = m_ray.GetParticles(particles);
            for (int i = amt - 1; i >= 0; i--)
            {
                if (particles[i].position.sqrMagnitude > m_maxDistanceSqr && particles[i].lifetime > 0.1f)
                {
                        particles[i].lifetime = particles[i].position.sqrMagnitude - m_maxDistanceSqr > 2f ? 0 : 0;
                }
            }
            // Only the amt particles actually read are written back.
            m_ray.SetParticles(particles, amt);
        }

        // Looping rays only: the parent is stretched along local z to the beam length, and
        // emission scales with it, so 1 particle per unit at length 40 gives a rate of 40.
        if(LastActive && m_ray && m_ray.loop)
        {
            m_ray.transform.parent.localScale = new Vector3(1, 1, m_distToTarget);
            m_ray.emissionRate = (int)(RayStartParticlesPerUnit * m_distToTarget);
            // A change in length shifts every live particle along z by half the change; going from
            // 40 to 30 moves each particle by +5.
            if (m_lastRayScale != m_distToTarget)
            {
                Vector3 moveDist = new Vector3(0, 0, (m_lastRayScale - m_distToTarget) * 0.5f);
                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_ray.particleCount];
                m_ray.GetParticles(particles);
                for (int i = m_ray.particleCount - 1; i >= 0; i--)
                {
                    particles[i].position += moveDist;
                }
                m_ray.SetParticles(particles, particles.Length);
            }
            m_lastRayScale = m_distToTarget;
            
        }
        // While inactive, each particle object is deactivated only after its particle count
        // reaches zero, so particles already emitted can finish.
        if(!LastActive)
        {
            if(m_ray && m_ray.particleCount == 0 && m_ray.gameObject.activeInHierarchy)
            {
                m_ray.gameObject.SetActive(false);
                m_ray.enableEmission = false;
            }

            if (m_shot.particleCount == 0 && m_shot.gameObject.activeInHierarchy)
            {
                m_shot.gameObject.SetActive(false);
            }

            if (m_explosionHit.particleCount == 0 && m_explosionHit.gameObject.activeInHierarchy)
            {
                m_explosionHit.gameObject.SetActive(false);
            }

            if (m_explosion.particleCount == 0 && m_explosion.gameObject.activeInHierarchy)
            {
                m_explosion.gameObject.SetActive(false);
            }
        }
    }

    public override void SetActive(bool _active)
    {
        // On an activation change with a ray present, a non-looping ray gets one burst sized to
        // the length (40 particles at 1 per unit over 40 units), while a looping ray is started or
        // stopped.
        if (_active != LastActive && m_ray)
        {
            m_ray.transform.parent.localScale = new Vector3(1, 1, m_distToTarget);

			m_ray.gameObject.SetActive (true);
			m_ray.enableEmission = true;

			if (!m_ray.loop)
			{
				m_ray.Emit ((int)(RayStartParticlesPerUnit * m_distToTarget));
			} 
			else if (_active) 
			{
				m_ray.Play (true);
			}
			else
			{
				m_ray.Stop(true);
			}
        }
        // On the change from active to inactive, the hit state is reset, the remaining shot and
        // explosion particles are shortened to EndShotLife and EndExplosionLife, and both audio
        // sources stop; the three Stop calls run on every deactivation.
        if (!_active)
        {
            if (LastActive)
            {              
                m_hitting = false;
                m_explosionHitToggle = true;
                m_shot.SetParticlesLife(EndShotLife);
                m_explosion.SetParticlesLife(EndExplosionLife);

                if(m_startAudio != null)
                {
                    m_startAudio.Stop();
                }
                if (m_endAudio != null)
                {
                    m_endAudio.Stop();
                }
            }
            m_explosionHit.Stop(true);
            m_explosion.Stop(true);
            m_shot.Stop(true);
        }
        else if (!LastActive)
        {
            // On the change from inactive to active, the explosion and shot objects are
            // reactivated, the shot plays from the start and the start audio plays.
            m_simulateNextFrame = true;
            m_explosion.gameObject.SetActive(true);
            m_shot.gameObject.SetActive(true);

            m_shot.Play(true);
            if (m_startAudio != null)
            {
                m_startAudio.Play();
            }
        }
        m_explosionHitToggle = false;

        base.SetActive(_active,1);
    }

    public void SetMaxDistance(float _distanceSqr)
    {
        // A target 20 units away gives 400 - 5 = 395.
        m_maxDistanceSqr = _distanceSqr - 5;
    }

    public override void SetLine(Vector3 _position, bool _hitPoint)
    {
        Vector3 relativeToStart = _position - transform.position;
        // The object is aimed first so that InverseTransformPoint gives a point on the local
        // forward axis, whose magnitude is the beam length.
        transform.forward = relativeToStart;
        Vector3 localPos = transform.InverseTransformPoint(_position);
        m_distToTarget = localPos.magnitude;

        for(int i = 0; i < m_lines.Length; i++)
        {
            // Vertex 1 of every line is moved to the target in local coordinates.
            m_lines[i].SetPosition(1, localPos);
            if(m_lineUVs[i] != null)
            {
                m_lineUVs[i].Distance = m_distToTarget;
            }
        }
        // The world-space squared distance is passed here, not the local one.
        SetMaxDistance(relativeToStart.sqrMagnitude);

        // A change in hit state clears the toggle, so the next miss stops the impact effects once
        // more.
        if (m_hitting != _hitPoint)
        {
            m_hitting = _hitPoint;
            m_explosionHitToggle = false;
        }
        // While hitting, both explosions and the end audio are restarted whenever either explosion
        // is stopped or inactive, and the explosion is cleared so it starts fresh.
        if ((!m_explosionHit.isPlaying || !m_explosionHit.gameObject.activeInHierarchy || !m_explosion.isPlaying || !m_explosion.gameObject.activeInHierarchy) && m_hitting)
        {
            m_explosion.gameObject.SetActive(true);
            m_explosion.Play(true);
            m_explosion.enableEmission = true;
            m_explosion.Clear();

            m_explosionHit.gameObject.SetActive(true);
            m_explosionHit.Play(true);
            m_explosionHit.enableEmission = true;
            m_explosionHitToggle = false;

            if (m_endAudio != null)
            {
                m_endAudio.Play();
            }
        }
        else if (!m_explosionHitToggle && !m_hitting)
        {
            // On a miss the impact effects and end audio are stopped once, then the toggle blocks
            // repeats until the hit state changes.
            m_explosion.Stop(true);
            m_explosionHit.Stop(true);
            m_explosionHitToggle = true;

            if (m_endAudio != null)
            {
                m_endAudio.Stop();
            }
        }
        // The impact effects follow the beam end on every call, and the explosion faces back
        // toward the emitter.
        m_explosionHit.transform.localPosition = localPos;
        m_explosion.transform.localPosition = localPos;
        m_explosion.transform.forward = -transform.forward;
    }
}
