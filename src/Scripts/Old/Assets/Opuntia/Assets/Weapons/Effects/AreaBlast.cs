using UnityEngine;

/// <summary>
/// Fires the child Blast a set number of times at one stored target and position, with a fixed
/// delay between blasts. ActivateAreaBlast fires the first blast at once, and Update fires the rest
/// as its timer fills.
/// </summary>
public class AreaBlast : MonoBehaviour
{
    public int NbBlast = 1;
    public float DelayBetweenBlast = .1f;
    private int m_BlastRemainingCount;
    private float m_delayTimer;
    protected Blast m_blast;
    private int m_targetID;
    private Vector3 m_blastPos;
    // Use this for initialization
    void Awake()
    {
        m_blast = transform.Find("Blast").GetComponent<Blast>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_BlastRemainingCount > 0)
        {
            if (m_delayTimer < DelayBetweenBlast)
            {
                m_delayTimer += Time.deltaTime;
            }
            if (m_delayTimer >= DelayBetweenBlast)
            {
                ActivateBlast();
            }
        }
    }

    public void SetFiringSystem(FiringSystem _fs)
    {
        m_blast.SetParentWeapon(_fs,false);
    }

    public void ActivateAreaBlast(int _targetID, Vector3 _blastPos)
    {
        m_targetID = _targetID;
        m_blastPos = _blastPos;
        // If NbBlast is 0 or less, the immediate blast still fires and the count goes negative, so
        // Update never fires again.
        m_BlastRemainingCount = NbBlast;
        m_delayTimer = DelayBetweenBlast;
        ActivateBlast();
    }

    private void ActivateBlast()
    {
        m_BlastRemainingCount--;
        // Subtracting the delay instead of zeroing the timer carries spare frame time forward.
        // With NbBlast 3 and a delay of 0.1, blasts land near 0, 0.1 and 0.2 seconds.
        m_delayTimer -= DelayBetweenBlast;
        m_blast.Activate(m_targetID, m_blastPos);
    }

}
