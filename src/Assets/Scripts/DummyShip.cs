/*
 * Runs a practice target ship placed on the team opposite the local player. Awake registers it
 * with ConnectedShipList while hidden, and RestartDummy places it, revives it and shows it. Once
 * it is destroyed, Update spins it for five seconds and then hides it again until the next
 * restart.
 */
using UnityEngine;

public class DummyShip : MovableObject
{

    [SerializeField]
    TargetableObject m_targetObj = null;
    public float DummySpeed = 5000;
    public float DummyHealth = 500;
    Transform m_visuals;

    void Awake()
    {
        base.Awake();
        CurrentSpeed = DummySpeed;
        if(m_targetObj == null)
        {
            m_targetObj = base.GetComponent<TargetableObject>();
        }

        m_visuals = transform.Find("Visuals");
        m_visuals.gameObject.SetActive(false);

        // If the local player is on team 1, the dummy joins team 2; any other local team puts it
        // on team 1.
        m_targetObj.ServerTeam = ConnectedShipList.LocalPlayer.TeamID == 1 ? 2 : 1;
        m_targetObj.MaxTargetHealth = m_targetObj.TargetHealth = DummyHealth;
        ConnectedShipList.AddTargetableObject(m_targetObj, false, true);
    }

    void Start()
    {
        Transform colliders = transform.Find("Colliders");

        // Start runs after every Awake, so ServerTeam is already set when the colliders take that
        // team's shield layer.
        colliders.gameObject.SetLayerRecursively(m_targetObj.ServerTeam == 1 ? LayerMask.NameToLayer("ShipShieldTeam1") : LayerMask.NameToLayer("ShipShieldTeam2"));
    }

    bool m_deathTimerStarted = false;
    bool m_dismised = false;
    float m_deathTimer = 0;

    protected void Update()
    {
        base.Update();
        // The two flags make this block run only once per destruction; it cannot run again until
        // RestartDummy clears m_dismised.
        if(m_targetObj.IsTargetDestroyed && !m_deathTimerStarted && !m_dismised)
        {
            //init
            m_deathTimerStarted = true;
            m_targetObj.UnControlable = true;
            m_deathTimer = 5.0f;
            RotationInput = Random.insideUnitSphere * 40;
            if (RotationInput.z > 50)
                RotationInput.z = 50;
            else if (RotationInput.x > 50)
                RotationInput.x = 50;
            else if (RotationInput.y > 50)
                RotationInput.y = 50;
            // Keeps the spin at least 15 long, so a vector of length 5 is scaled by 3.
            if (RotationInput.magnitude < 15)
                RotationInput *= 15f/ RotationInput.magnitude;
        }    
    
        if(m_deathTimerStarted)
        {
            m_deathTimer -= Time.deltaTime;
            if (m_deathTimer <= 0)
            {
                m_deathTimerStarted = false;
                m_dismised = true;
                m_visuals.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clearing both flags lets a revived dummy go through the death spin again.
    /// </summary>
    public void RestartDummy(Vector3 _startingPos, Quaternion _startingRot)
    {
        m_dismised = false;
        m_deathTimerStarted = false;
        this.transform.position = _startingPos;
        this.transform.rotation = _startingRot;
        m_targetObj.Revive(DummyHealth);   
        m_visuals.gameObject.SetActive(true);
    }
}
