using UnityEngine;

// The look of one thruster: the particle systems (flame) and trail renderers among its children.
// The flame follows the ship's speed state; the trails take the team colour and can be turned off, held at zero or cleared.
public class ThrusterFX : MonoBehaviour
{
    // Flame speed and emission for VERY_SLOW, SLOW, FAST and BOOST
    public float[] SpeedMultipliers = new float[] { 0.4f, 0.6f, 1f, 1.6f };
    public Color AllyTrailColor = Color.cyan;
    public Color EnemyTrailColor = Color.red;

    private ParticleSystem[] m_particleSystems;
    private float[] m_baseParticleSpeeds;
    private float[] m_baseEmissionRates;
    private TrailRenderer[] m_trails;
    private float[] m_baseTrailTimes;

    private float m_speedMultiplier = 1f;
    private float m_speedDirection = 1f;
    private bool m_trailsEmit = true;
    private bool m_trailsHidden;
    private bool m_trailsZero;
    private bool m_trailsCleared;

    private void Awake()
    {
        FindFX();
    }

    // Also from the calls: a thruster under an inactive object has not been awoken yet
    private void FindFX()
    {
        if (m_particleSystems != null)
        {
            return;
        }

        m_particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        m_baseParticleSpeeds = new float[m_particleSystems.Length];
        m_baseEmissionRates = new float[m_particleSystems.Length];
        for (int i = 0; i < m_particleSystems.Length; i++)
        {
            m_baseParticleSpeeds[i] = m_particleSystems[i].startSpeed;
            m_baseEmissionRates[i] = m_particleSystems[i].emissionRate;
        }

        m_trails = GetComponentsInChildren<TrailRenderer>(true);
        m_baseTrailTimes = new float[m_trails.Length];
        for (int i = 0; i < m_trails.Length; i++)
        {
            m_baseTrailTimes[i] = m_trails[i].time;
        }
    }

    // A cleared trail grows again from the next frame
    private void LateUpdate()
    {
        if (m_trailsCleared)
        {
            m_trailsCleared = false;
            UpdateTrails();
        }
    }

    // _localPlayer: the ship is the local player's; _onBody: the thruster is on the hull (not on a wing);
    // _friendly: the ship is in the local player's team
    public void Init(bool _localPlayer, bool _onBody, bool _friendly)
    {
        // The local player's camera sits behind the hull: its body trails would fill the view
        m_trailsHidden = _localPlayer && _onBody;
        m_trailsEmit = true;
        m_trailsZero = false;
        m_trailsCleared = false;

        FindFX();
        Color trailColor = _friendly ? AllyTrailColor : EnemyTrailColor;
        for (int i = 0; i < m_trails.Length; i++)
        {
            m_trails[i].material.color = trailColor;
        }

        UpdateTrails();
    }

    public void SwitchSpeed(Thrusters.SpeedState _speed)
    {
        m_speedMultiplier = SpeedMultipliers[Mathf.Clamp((int)_speed, 0, SpeedMultipliers.Length - 1)];
        UpdateParticles();
    }

    public void SetTrailsEmit(bool _emit)
    {
        m_trailsEmit = _emit;
        UpdateTrails();
    }

    public void SetTrailsZero(bool _toZero)
    {
        m_trailsZero = _toZero;
        UpdateTrails();
    }

    // Clears the trails (after a teleport they would cross the space in between)
    public void DeactivateTrails()
    {
        m_trailsCleared = true;
        UpdateTrails();
    }

    // For thrusters on a mirrored wing: the flame goes the other way
    public void ReverseParticleSpeed()
    {
        m_speedDirection = -m_speedDirection;
        UpdateParticles();
    }

    private void UpdateTrails()
    {
        FindFX();
        bool shown = m_trailsEmit && !m_trailsHidden;
        bool empty = m_trailsZero || m_trailsCleared;
        for (int i = 0; i < m_trails.Length; i++)
        {
            m_trails[i].enabled = shown;
            m_trails[i].time = empty ? 0f : m_baseTrailTimes[i];
        }
    }

    private void UpdateParticles()
    {
        FindFX();
        for (int i = 0; i < m_particleSystems.Length; i++)
        {
            m_particleSystems[i].startSpeed = m_baseParticleSpeeds[i] * m_speedMultiplier * m_speedDirection;
            m_particleSystems[i].emissionRate = m_baseEmissionRates[i] * m_speedMultiplier;
        }
    }
}
