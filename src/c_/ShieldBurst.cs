using UnityEngine;
using System.Collections.Generic;

// The SHIELD_BURST status (StatusEffects/SHIELD_BURST on a ship): each stack charges the shield; when a stack runs out
// the shield blows up, its intensity as damage to the ship and, less with the distance, to its allies around it.
// A purge (Reset) takes the charges off without a blast.
public class ShieldBurst : StatusEffect
{
    public float BlastRadius = 40f;

    protected override void RemoveStack(int _index, bool _ranOut)
    {
        float damage = m_stacks[_index].Value;
        base.RemoveStack(_index, _ranOut);

        if (_ranOut && PhotonNetwork.isMasterClient)
        {
            // Every client shows the blast (ShipTargetableObject.SendActivateShieldBurst)
            if (m_owner.photonView != null)
            {
                m_owner.photonView.RPC("SendActivateShieldBurst", PhotonTargets.All, damage);
            }
            else
            {
                ActivateBlast(damage);
            }
        }
    }

    public void ActivateBlast(float _damage)
    {
        GraphicFX blastFX = GetComponentInChildren<GraphicFX>();
        if (blastFX)
        {
            blastFX.gameObject.SetActive(true);
            blastFX.SetActive(true);
        }

        // The master client deals the damage
        if (PhotonNetwork.isMasterClient && m_owner != null)
        {
            Vector3 center = m_owner.transform.position;
            List<TargetableObject> blasted = new List<TargetableObject>();

            blasted.Add(m_owner);
            m_owner.ReceiveDamage(_damage, -1, -1);

            foreach (Collider collider in Physics.OverlapSphere(center, BlastRadius))
            {
                TargetableObject target = collider.RetreiveTargetObjFromCollider();
                if (target && !blasted.Contains(target) && !target.IsTargetDestroyed && target.ServerTeam == m_owner.ServerTeam)
                {
                    blasted.Add(target);
                    float ratio = 1f - Vector3.Distance(center, target.transform.position) / BlastRadius;
                    target.ReceiveDamage(_damage * Mathf.Clamp01(ratio), -1, -1);
                }
            }
        }
    }
}
