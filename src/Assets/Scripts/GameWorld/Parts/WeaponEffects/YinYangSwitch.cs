using UnityEngine;

/// <summary>
/// Each hit asks the owner ship, through an RPC to all, to switch its mode. The ship's energy links
/// are animated for each mode change. SyncStats must run before Update, because the renderer,
/// gradient, owner ship and owner stats used every frame are set there, and only when the hull has
/// link A. A change runs two phases of SwitchTime seconds each. First the current link moves
/// through its gradient from 0 to 1. Then the new mode's link, link B with the Yan gradient or link
/// A with the Yin gradient, moves from 1 back to 0.
/// </summary>
public class YinYangSwitch : WeaponEffect {

    private Ship m_ownerShip;

    public float SwitchTime = 0.5f;
    public Gradient YinColorG;
    public Gradient YanColorG;

    private Gradient m_currentGradient;

    private float m_changeColorTimer;

    private Renderer m_currentFlux;
    private Stats.PartMode m_currentMode;

    private bool m_increase;

    new void Start()
    {
        base.Start();
    }

    public override void SyncStats(StatsModifier _ownerStats)
    {
        base.SyncStats(_ownerStats);
        m_ownerShip = _ownerStats.GetComponent<Ship>();
        if (m_ownerShip.ShipHull.EnergyLinkA)
        {
            m_currentFlux = m_ownerShip.ShipHull.EnergyLinkA.renderer;
            m_currentGradient = YinColorG;
            // The starting state is link A at the start of the Yin gradient and link B black.
            m_currentFlux.material.color = m_currentGradient.Evaluate(0);
            m_ownerShip.ShipHull.EnergyLinkB.renderer.renderer.material.color = Color.black;
        }
    }

    void Update()
    {
        UpdateChangeEnergyFluxColor();
    }

    private void UpdateChangeEnergyFluxColor()
    {
        if (m_currentMode != m_ownerStats.CurrentMode)
        {
            m_currentMode = m_ownerStats.CurrentMode;
            // Any mode change, even one mid-transition, restarts the first phase.
            m_changeColorTimer = SwitchTime;
            m_increase = false;
        }

        if (m_changeColorTimer > 0)
        {
            m_changeColorTimer -= Time.deltaTime;

            if (m_increase)
            {
                m_currentFlux.material.color = m_currentGradient.Evaluate(m_changeColorTimer / SwitchTime);
            }
            else
            {
                // Fade-out phase: with SwitchTime 0.5, after 0.1 s the timer is 0.4 and the
                // gradient is evaluated at 1 - 0.4/0.5 = 0.2.
                m_currentFlux.material.color = m_currentGradient.Evaluate(1 - m_changeColorTimer / SwitchTime);
                if (m_changeColorTimer <= 0)
                {
                    m_increase = true;
                    m_changeColorTimer = SwitchTime;
                    if (m_ownerStats.CurrentMode == Stats.PartMode.Yan)
                    {
                        m_currentFlux = m_ownerShip.ShipHull.EnergyLinkB.renderer;
                        m_currentGradient = YanColorG;
                    }
                    else
                    {
                        m_currentFlux = m_ownerShip.ShipHull.EnergyLinkA.renderer;
                        m_currentGradient = YinColorG;
                    }
                }
            }
        }
    }

	public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _firerate)
	{
		m_ownerShip.photonView.RPC("SwitchMode",PhotonTargets.All);
	}
}
