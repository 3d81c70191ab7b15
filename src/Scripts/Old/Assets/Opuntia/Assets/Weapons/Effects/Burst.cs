/*
 * Fires a child Blast when the weapon hits. Affect stores the target and either fires the blast at
 * once or starts a delay timer that Update counts down before firing. Potency set on this effect
 * is reshaped and passed on to each effect of the blast. StopEffect cancels a pending blast, stops
 * the blast and resets the potency of the mounted system's weapon effects.
 */
using UnityEngine;

public class Burst : WeaponEffect
{
    public bool UseTargetPos = true;
    protected Blast m_blast;
    public float BlastDelay;
    protected float m_blastDelayTimer;
    protected bool m_blastInitiated=false;
    protected TargetableObject m_target;
    // Use this for initialization
    void Awake()
    {
        m_blast = transform.Find("Blast").GetComponent<Blast>();

    }

    public override void SetMount(ShipMount _shipMount)
    {
        base.SetMount(_shipMount);
        // This ties the blast to the same firing system as this effect's mount.
        m_blast.SetParentWeapon(_shipMount.MountedFS,false);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_blastDelayTimer > 0)
        {
            m_blastDelayTimer -= Time.deltaTime;
        }
        else if (m_blastInitiated)
        {
            // A delayed blast always uses the target's current position, whatever UseTargetPos
            // says.
            ActivateBlast(m_target.TargetID, m_target.transform.position);
        }
    }

    protected void ActivateBlast(int _targetID, Vector3 _blastPos)
    {
        m_blastInitiated = false;
        if (m_blast)
        {
            m_blast.Activate(_targetID, _blastPos);
        }
       
    }




    public override void SetEffectPotency(float _potency)
    {
        base.SetEffectPotency(_potency);
        Debug.Log("Received potency:" + _potency);
        if (_potency < 1)
        {
            // Potency below 1 is remapped into the range 0.5 to 0.8, so 0.5 becomes 0.65; values
            // of 1 or more pass through unchanged.
            _potency = Mathf.Lerp(.5f, .8f, _potency);
        }
        Debug.Log("Real Potency:" + _potency);
        for (int i = 0; i < m_blast.EffectList.Length; i++)
        {
            m_blast.EffectList[i].SetEffectPotency(_potency);
        }
    }

    public override void ResetPotency()
    {
        base.ResetPotency();
        for (int i = 0; i < m_blast.EffectList.Length; i++)
        {
            m_blast.EffectList[i].ResetPotency();
        }
    }


    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _firerate)
    {
        m_target = _target;
        m_blastInitiated = true;
        if (BlastDelay == 0)
        {
            ActivateBlast(_target.TargetID,UseTargetPos? _target.transform.position : _hitPos);
        }
        else
        {
            m_blastDelayTimer = BlastDelay;
        }
    }

    public override void StopEffect()
    {
        m_blastInitiated = false;
        m_target = null;
        base.StopEffect();
        m_blast.Stop();
        if (m_shipMount)
        {
            m_shipMount.MountedFS.ResetWeaponEffectsPotency();
        }
    }
}
