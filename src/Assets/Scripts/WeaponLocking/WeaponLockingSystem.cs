/*
 * Holds the base weapon-lock state, shared over Photon. It keeps two parallel slot sets:
 * m_lockedTargets is the local working list, and m_serverLockedTargets is the copy serialized as
 * "id,ready,point;…". That string is broadcast by RPC on the mount's photonView and fed back on
 * peers through ParseTargetReady. SyncStats must run before Update because it creates both sets;
 * UpdateMode later resizes them together. Each local Update refreshes eligible targets if flagged,
 * runs the UpdateTargets/AddTargets hooks, then copies changed slots into the server set. Ranges
 * and lock delay come from part and owner stats.
 */
using UnityEngine; using System; using System.Collections; using System.Collections.Generic;

public class WeaponLockingSystem : Photon.MonoBehaviour
{
    public enum LockTypes : int
    {
        HUD = 0,
        AREA_OF_EFFECT,
        TURRET,
        SELF,
        LAST
    }

    protected LockTypes m_lockType;

    public Mount WeaponMount;

    /// <summary>
    /// Same coordinates TargetLockedPosition returns when a target is not locked.
    /// </summary>
    public Vector3 CouldNotFindTarget = new Vector3(-1000.0f, -1000.0f, -1000.0f);

    /// <summary>
    /// These flags are filters for UpdateTargetList. Passthrough instead skips the line-of-sight
    /// test in ValidTarget.
    /// </summary>
    public bool Enemies;
    public bool Allies;
    public bool Ships;
    public bool Parts;
    public bool Miscs;
    public bool Passthrough;

    /// <summary>
    /// 0 when the ShipMount DeviceType casts to 0, else 1; stays 0 for other mount types.
    /// </summary>
    protected int m_weaponID;

    /// <summary>
    /// -1 means unset; Update does nothing until OwnerTargetID is assigned.
    /// </summary>
    protected int m_ownerTargetID = -1;

    /// <summary>
    /// Index-parallel with m_serverLockedTargets; both have the same length after SyncStats and
    /// UpdateMode.
    /// </summary>
    protected List<TargetWeaponLockElement> m_lockedTargets;
    protected TargetWeaponLockElement[] m_serverLockedTargets;
    /// <summary>
    /// Slot indices waiting for a timer reset, kept free of duplicates.
    /// </summary>
    protected List<int> m_targetToReset = new List<int>();

    /// <summary>
    /// Cleared every Update so ReadyTargets rebuilds its list from the server copy.
    /// </summary>
    protected bool m_readyTargetsUpToDate = false;
    protected List<TargetWeaponLockElement> m_readyTargets = new List<TargetWeaponLockElement>();

    protected string m_readyTargetsString = "null";

    protected TargetableObject[] m_eligibleTargets;

    /// <summary>
    /// The larger MaxLockedTarget of the Yin and Yan stat sets, while the slot count follows the
    /// current mode.
    /// </summary>
    protected int m_maxTargets = 1;

    /// <summary>
    /// Starts true so the first UpdateTargetList builds the eligible list.
    /// </summary>
    protected bool m_availableTargetsHasChanged = true;

    protected bool m_targetToolsInitiated = false;

    /// <summary>
    /// Reused buffer for building m_eligibleTargets without new lists.
    /// </summary>
    protected List<TargetableObject> Temp = new List<TargetableObject>();

    public Vector3 TargetStraightPosition;

    protected bool m_atLeast1TargetInLock = false;
    protected bool m_atLeast1TargetReady = false;
    protected void Awake()
    {
        if (!WeaponMount)
        {
            WeaponMount = GetComponent<Mount>();
        }
        // Only a ShipMount has a DeviceType, so other mounts keep m_weaponID at 0.
        if (WeaponMount is ShipMount)
            m_weaponID = (int)((ShipMount)WeaponMount).DeviceType == 0 ? 0 : 1;
    }

    public virtual void SyncStats()
    {
        if (WeaponMount.PartStats) 
        {
            m_maxTargets = (int)Mathf.Max(WeaponMount.PartStats.YinStats[(int)Stats.StatName.MaxLockedTarget], WeaponMount.PartStats.YanStats[(int)Stats.StatName.MaxLockedTarget]);
            int maxTarg = WeaponMount.PartStats.MaxLockedTarget;
            m_lockedTargets = new List<TargetWeaponLockElement>(maxTarg);
            m_serverLockedTargets = new TargetWeaponLockElement[maxTarg];
            // Both sets get fresh, separate elements, so the local list can differ from the server
            // copy. E.g. two empty slots serialize as "null,false,0;null,false,0".
            for (int i = 0; i < m_serverLockedTargets.Length; ++i)
            {
                m_lockedTargets.Add(new TargetWeaponLockElement());
                m_serverLockedTargets[i] = new TargetWeaponLockElement();
                
            }
            m_readyTargetsString = ConvertTWLE2String(m_serverLockedTargets);
        }
        else
        {
            Debug.LogError("Could not retrieve stats. The Stats script might be missing");
        }
    }

    protected virtual void InitTargetTools()
    {
        // Update keeps calling this every frame until OwnerStats exists.
        if (WeaponMount.OwnerStats)
        {
            ConnectedShipList.AddNewTargetNotify(this);
            m_targetToolsInitiated = true;
        }
    }
    protected void Update()
    {
        // The ready cache is invalidated every frame, even on peers that skip the block below.
        m_readyTargetsUpToDate = false;
        if (m_ownerTargetID != -1 && WeaponMount.IsLocalPlayer && WeaponMount.IsActivated)
        {
            if (m_targetToolsInitiated)
            {             
                // Order matters: refresh the candidates, maintain existing locks, add new ones,
                // then diff.
                UpdateTargetList();
                UpdateTargets();
                AddTargets();

                bool hasChanged = false;
                for (int i = 0; i < m_lockedTargets.Count; ++i)
                {
                    // Fields are copied into the existing server elements, not by swapping
                    // references, so the two sets never share objects.
                    if (m_serverLockedTargets[i].Target != m_lockedTargets[i].Target ||
                        m_serverLockedTargets[i].IsReady != m_lockedTargets[i].IsReady ||
                        m_serverLockedTargets[i].SelectedLockablePointIndex != m_lockedTargets[i].SelectedLockablePointIndex)
                    {
                        m_serverLockedTargets[i].Target = m_lockedTargets[i].Target;
                        m_serverLockedTargets[i].IsReady = m_lockedTargets[i].IsReady;
                        m_serverLockedTargets[i].SelectedLockablePointIndex = m_lockedTargets[i].SelectedLockablePointIndex;
                        hasChanged = true;
                    }
                }
                if (hasChanged)
                {
                    m_readyTargetsString = ConvertTWLE2String(m_serverLockedTargets);
                    // The RPC goes out only while firing with input sent and not ShootOnce;
                    // otherwise the string is only updated locally.
                    if (WeaponMount.IsFiring && WeaponMount.HasSentInput && !WeaponMount.ShootOnce)
                        WeaponMount.photonView.RPC("SendReadyTargets", PhotonTargets.All, m_readyTargetsString);
                }                
            }
            else
                InitTargetTools();
        }
    }

    /// <summary>
    /// Rebuilds only when SetAvailableTargetsHasChanged flagged it. Enemies and Allies select the
    /// side; Parts, Ships and Miscs select the categories within it.
    /// </summary>
    protected virtual void UpdateTargetList()
    {
        if (m_availableTargetsHasChanged)
        {
            m_availableTargetsHasChanged = false;
            Temp.Clear();
            if (Enemies)
            {
                if (Parts)
                    Temp.AddRange(ConnectedShipList.GetEnemyTargetableCarrierParts(m_ownerTargetID));
                if (Ships)
                    Temp.AddRange(ConnectedShipList.GetEnemyTargetableShips(m_ownerTargetID));
                if (Miscs)
                    Temp.AddRange(ConnectedShipList.GetEnemyTargetableMisc(m_ownerTargetID));
            }
            if (Allies)
            {
                if (Parts)
                    Temp.AddRange(ConnectedShipList.GetAllyTargetableCarrierParts(m_ownerTargetID));
                if (Ships)
                    Temp.AddRange(ConnectedShipList.GetAllyTargetableShips(m_ownerTargetID).ToArray());
                if (Miscs)
                    Temp.AddRange(ConnectedShipList.GetAllyTargetableMisc(m_ownerTargetID));
            }

            m_eligibleTargets = Temp.ToArray();
        }
    }

    protected void UpdateWLSState()
    {
        m_atLeast1TargetReady = false;
        m_atLeast1TargetInLock = false;
        // Reads the server copy and exits at the first ready slot by pushing i to Length, so
        // in-lock reflects only the slots up to that one.
        for (int i = 0; i < m_serverLockedTargets.Length; ++i)
        {
            if (m_serverLockedTargets[i] != null)
            {
                if (!m_atLeast1TargetInLock && m_serverLockedTargets[i].Target != null)
                    m_atLeast1TargetInLock = true;
                if (m_serverLockedTargets[i].IsReady)
                {
                    m_atLeast1TargetReady = true;
                    i = m_serverLockedTargets.Length;
                }
            }
        }
    }

    protected virtual void UpdateTargets()
    {
        UpdateWLSState();
    }

    protected virtual void AddTargets()
    {}

    /// <summary>
    /// Returns the first lockable point that is in range and visible. Stealth always fails, and
    /// _index is written only on success.
    /// </summary>
    protected virtual bool ValidTarget(TargetableObject _to, ref int _index)
    {
        if (!(_to.UnTargetable))
        {
            bool quickCheck = !_to.IsTargetDestroyed;
            if (quickCheck)
            {
                for (int i = 0; i < _to.LockablePoints.Length; ++i)
                {
                    Vector3 globalLockablePos = _to.transform.TransformPoint(_to.LockablePoints[i]);
                    bool pointInRange = InRange(globalLockablePos);
                    // check if the target's position is inside the view cone of the weapon
                    bool pointInView = false;
                    if (pointInRange)
                        pointInView = (Passthrough || ClearView(transform.position, globalLockablePos, _to, i)) 
                            && !_to.Stealth;

                    if (pointInRange && pointInView)
                    {
                        _index = i;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    protected virtual bool ValidTarget(TargetWeaponLockElement _to)
    {
        // Passes the element's own point field by ref, so a successful check rewrites its chosen
        // point.
        return ValidTarget(_to.Target, ref _to.SelectedLockablePointIndex);
    }

    public void ClearTargetList()
    {
        // Both sets are cleared so the next Update diff finds no change to send.
        for (int i = 0; i < m_lockedTargets.Count; ++i)
        {
            m_lockedTargets[i].ResetTarget(null);
            m_serverLockedTargets[i].ResetTarget(null);
            m_readyTargetsString = ConvertTWLE2String(m_serverLockedTargets);
        }
    }

    public void UpdateMode()
    {
        // Resizing happens only when the two stat modes differ in MaxLockedTarget. Growing appends
        // empty slots, while shrinking drops trailing slots and their locks. E.g. 2→4 adds server
        // slots 3 and 2. The firing system's UpdateMode runs either way.
        if (WeaponMount.PartStats.YinStats[(int)Stats.StatName.MaxLockedTarget] != WeaponMount.PartStats.YanStats[(int)Stats.StatName.MaxLockedTarget])
        {
            int newSize = WeaponMount.PartStats.MaxLockedTarget;
            int oldSize = m_lockedTargets.Count;
            if (newSize > oldSize)
            {
                Array.Resize(ref m_serverLockedTargets, newSize);
                for (int i = newSize - 1; i >= oldSize; --i)
                {
                    m_lockedTargets.Add(new TargetWeaponLockElement());
                    m_serverLockedTargets[i] = new TargetWeaponLockElement();
                }
            }
            else
            {
                for (int i = oldSize - 1; i >= newSize; --i)
                {
                    m_lockedTargets.RemoveAt(i);
                    m_serverLockedTargets[i] = null;
                }
				Array.Resize(ref m_serverLockedTargets, newSize);
            }
            m_readyTargetsString = ConvertTWLE2String(m_serverLockedTargets);
        }
        WeaponMount.MountedFS.UpdateMode();
    }

    public void SetAvailableTargetsHasChanged(bool _changed)
    {
        m_availableTargetsHasChanged = _changed;
    }

    protected bool InRange(TargetableObject _to)
    {
        if (_to != null)
        {
            float realMaxLockingrange = RealMaxLockingRange;
            float realMinLockingRange = RealMinLockingRange;

            // Squared distances avoid a square root, and both bounds are inclusive. E.g. min 10,
            // max 100, distance 50: 2500 lies in [100, 10000].
            return Vector3.SqrMagnitude(_to.transform.position - transform.position) <=
               realMaxLockingrange * realMaxLockingrange &&
               Vector3.SqrMagnitude(_to.transform.position - transform.position) >=
               realMinLockingRange * realMinLockingRange;
        }
        else
            return false;
    }
    protected bool InRange(Vector3 _targetPos)
    {
        float realMaxLockingrange = RealMaxLockingRange;
        float realMinLockingRange = RealMinLockingRange;

        return Vector3.SqrMagnitude(_targetPos - transform.position) <= realMaxLockingrange * realMaxLockingrange &&
               Vector3.SqrMagnitude(_targetPos - transform.position) >= realMinLockingRange * realMinLockingRange;
    }

    protected bool InRange(Vector3 _targetPos, out float _sqrtDist)
    {
        // The out value is the squared distance.
        _sqrtDist = Vector3.SqrMagnitude(_targetPos - transform.position);
        
        float realMaxLockingrange = RealMaxLockingRange;
        float realMinLockingRange = RealMinLockingRange;

        return _sqrtDist <= realMaxLockingrange * realMaxLockingrange &&
               _sqrtDist >= realMinLockingRange * realMinLockingRange;
    }

   
    /// <summary>
    /// Line-of-sight test with one branch per target type. A carrier part needs the linecast
    /// (ignoring projectiles and ships) to hit nothing, a "Ship"-tagged collider, or the part
    /// itself; a "Hull" part must also hit that point's locking collider. Other non-ships use a
    /// projectile-only mask with the same rule. Ships fail on any RaycastAll hit along the segment.
    /// </summary>
    public static bool ClearView(Vector3 _startPos, Vector3 _lockedPos, TargetableObject _to, int _lockedPointIndex)
    {
        RaycastHit hit;
        if (_to is CarrierPartTargetableObject)
        {
            Physics.Linecast(_startPos, _lockedPos, out hit, ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks);

            // hit ship layer 
            if (hit.collider != null && hit.collider.tag != "Ship")
            {
                CarrierPartTargetableObject hitObj = hit.collider.RetreiveTargetObjFromCollider() as CarrierPartTargetableObject;
                if (hitObj)
                {
                    if (hitObj.name == "Hull")
                    {
                        return hitObj == _to && hit.collider == (hitObj.GetLockingCollider(_lockedPointIndex));
                    }
                    else
                        return hitObj == _to;
                }
                else
                    return false;
            }
            else
                return true;
        }
        else if (!(_to is ShipTargetableObject))
        {
            Physics.Linecast(_startPos, _lockedPos, out hit, ConnectedShipList.IgnoreProjectileLayerMask);
            // hit ship layer 
            if (hit.collider != null && hit.collider.tag != "Ship")
            {
                TargetableObject hitObj = hit.collider.RetreiveTargetObjFromCollider();
                return hitObj == _to;
            }
            else
                return true;
        }
        else
        {            
            float distance = Vector3.Distance(_startPos, _lockedPos);
            Vector3 direction = (_lockedPos - _startPos).normalized;
            RaycastHit[] hits = Physics.RaycastAll(_startPos, direction, distance, ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks);
            if (hits.Length > 0)
                return false;
            else
                return true;

        }
    }

    public void AddTargetToReset(int _index)
    {
        // Out-of-range indices and duplicates are ignored silently.
        if (_index >= 0 &&
            _index < m_lockedTargets.Count &&
            !m_targetToReset.Contains(_index))
        {
            m_targetToReset.Add(_index);
        }
    }

    public void AddTargetToReset(TargetWeaponLockElement _twle)
    {
		// Slots are matched by target reference; an unlocked target is only logged.
		int index = m_lockedTargets.FindIndex((TargetWeaponLockElement obj) => {
			return obj.Target == _twle.Target;
		});
        if (index != -1)
        {
            if (!m_targetToReset.Contains(index))
                AddTargetToReset(index);
        }
        else
            Debug.LogError("Trying to add target to \"Target To Reset\" but the target is not in the list of locked target : " + _twle.Target);
    }

    public void ResetTargetToReset()
    {
        // Restarts the timers of the queued slots, then empties the queue.
        for (int i = 0; i < m_targetToReset.Count; ++i)
            m_lockedTargets[m_targetToReset[i]].ResetTimer();
        m_targetToReset.Clear();
    }

    public void ResetTarget(TargetableObject _targetToReset)
    {
        for (int i = 0; i < m_lockedTargets.Count; ++i)
        {
            // Only local slots are cleared; the server copy follows on the next Update diff.
            if (m_lockedTargets[i].Target == _targetToReset)
                m_lockedTargets[i].ResetTarget(null);
        }
    }

    public void ResetAllTargets()
    {
        for (int i = 0; i < m_lockedTargets.Count; ++i)
        {
            m_lockedTargets[i].ResetTarget(null);
        }
    }

    public void ParseTargetReady(string _targets)
    {
        m_readyTargetsString = _targets;
        TargetWeaponLockElement[] tmpLockableTargets = ConvertString2TargetReady(_targets);
        // Extra entries are ignored, and slots beyond the string keep their old element. Matched
        // slots receive new element objects.
        int count = Math.Min(tmpLockableTargets.Length, m_serverLockedTargets.Length);
        for (int i = 0; i < count; ++i)
        {
            m_serverLockedTargets[i] = tmpLockableTargets[i];
        }

        UpdateWLSState();
    }

    protected int ClosestSort(TargetableObject _target1, TargetableObject _target2)
    {
        float distTarget1 = (transform.position - _target1.transform.position).sqrMagnitude;
        float distTarget2 = (transform.position - _target2.transform.position).sqrMagnitude;
        return distTarget1.CompareTo(distTarget2);
    }
    protected int ClosestSort(TargetWeaponLockElement _target1, TargetWeaponLockElement _target2)
    {
        // Empty slots compare as infinitely far, so an ascending sort puts them last.
        float distTarget1 = float.PositiveInfinity;
        float distTarget2 = float.PositiveInfinity;

        if (_target1.Target != null)
            distTarget1 = (transform.position - _target1.Target.transform.position).sqrMagnitude;
        if (_target2.Target != null)
            distTarget2 = (transform.position - _target2.Target.transform.position).sqrMagnitude;

        return distTarget1.CompareTo(distTarget2);
    }

    protected bool IsCloser(Vector3 _target1Pos, Vector3 _target2Pos)
    {
        float distTarget1 = (transform.position - _target1Pos).sqrMagnitude;
        float distTarget2 = (transform.position - _target2Pos).sqrMagnitude;
        return distTarget1 < distTarget2;
    }

    public LockTypes LockType
    {
        get { return m_lockType; }
    }

    public TargetWeaponLockElement[] LockedTargets
    {
        get { return m_serverLockedTargets; }
    }

    public TargetWeaponLockElement[] ReadyTargets
    {
        get
        {
            // Rebuilds from server slots that hold a target and are ready. A fresh array copy is
            // returned each call.
            if (!m_readyTargetsUpToDate)
            {
                m_readyTargets.Clear();

                for (int i = 0; i < m_serverLockedTargets.Length; ++i)
                {
                    if (m_serverLockedTargets[i].Target != null && m_serverLockedTargets[i].IsReady)
                        m_readyTargets.Add(m_serverLockedTargets[i]);
                }
            }

            return m_readyTargets.ToArray();
        }
    }

    public float GetLockedTargetTime(int _index)
    {
        return m_lockedTargets[_index].ReadyTimer;
    }

    public Vector3 TargetLockedPosition(TargetableObject _to)
    {
        for (int i = 0; i < m_serverLockedTargets.Length; ++i)
        {
            if (m_serverLockedTargets[i].Target == _to)
            {
                return m_serverLockedTargets[i].LockedPosition;
            }
        }

        return new Vector3(-1000.0f, -1000.0f, -1000.0f);
    }

    public bool AtLeast1TargetReady()
    {
        // The local player uses the flag from UpdateWLSState. Peers use the cache if current, else
        // scan the server slots.
        if (WeaponMount.IsLocalPlayer)
        {
            return m_atLeast1TargetReady;
        }
        else if (m_readyTargetsUpToDate)
        {
            return m_readyTargets.Count > 0;
        }
        else
        {
            for (int i = 0; i < m_serverLockedTargets.Length; ++i)
            {
                if (m_serverLockedTargets[i] != null && m_serverLockedTargets[i].IsReady)
                    return true;
            }
            return false;
        }
    }

    public bool AtLeast1TargetInLock()
    {
        return m_atLeast1TargetInLock;
    }

    public int OwnerTargetID
    {
        get { return m_ownerTargetID; }
        set { m_ownerTargetID = value; }
    }

    public string ReadyTargetsString
    {
        get { return m_readyTargetsString; }
    }

    public float RealMinLockingRange
    {
        get { return WeaponMount.PartStats.MinimumRange; }
    }

    public float RealMaxLockingRange
    {
        // Part max range is scaled by the owner's TargetingDistance except for wave emitters. E.g.
        // 200 × 1.5 = 300.
        get { return WeaponMount.PartStats.MaximumRange *
            (WeaponMount.MountedFS.WeaponType != FiringSystem.WeaponTypes.WAVE_EMITTER ? WeaponMount.OwnerStats.TargetingDistance : 1.0f); }
    }
    public float DelayBetweenLocks
    {
        // Part locking time divided by the owner's locking speed, e.g. 2 s / 1.25 = 1.6 s.
        get { return WeaponMount.PartStats.LockingTime / WeaponMount.OwnerStats.LockingSpeed; }
    }
    public int CurrentMaxTargets
    {
        get { return WeaponMount.PartStats.MaxLockedTarget; }
    }
    public int GreaterMaxTargets
    {
        get { return m_maxTargets; }
    }

    protected string ConvertTWLE2String(TargetWeaponLockElement[] _list)
    {
        string result = string.Empty;

        for (int i = 0; i < _list.Length; ++i)
        {
            // Slots are written as "id,ready,point" and joined by ';'. bool.ToString gives
            // "True"/"False", e.g. "7,True,2;null,false,0".
            result += (_list[i].Target == null) ? "null,false,0"
                : _list[i].Target.TargetID.ToString() + ',' + _list[i].IsReady.ToString() + ',' + _list[i].SelectedLockablePointIndex.ToString();
            if (i < _list.Length - 1)
                result += ';';
        }

        return result;
    }

    protected TargetWeaponLockElement[] ConvertString2TargetReady(string _s)
    {
        string[] outString;
        TargetWeaponLockElement[] result = null;

        // An empty input splits into one empty entry and so yields a single empty element.
        outString = _s.Split(';');

        result = new TargetWeaponLockElement[outString.Length];

        for (int i = 0; i < outString.Length; ++i)
        {
            result[i] = new TargetWeaponLockElement();
            string[] singleTarget = outString[i].Split(',');
            // "null", short or unparseable entries stay as empty elements; bool.TryParse accepts
            // either case.
            if (singleTarget[0] == "null" || outString[0] == string.Empty || singleTarget.Length < 3)
                continue;

            int targetID;
            bool isReady;
            int pointIndex;
            if (!int.TryParse(singleTarget[0], out targetID) ||
                !bool.TryParse(singleTarget[1], out isReady) ||
                !int.TryParse(singleTarget[2], out pointIndex))
                continue;

            TargetableObject target = ConnectedShipList.GetTargetableObjectFromID(targetID);
            // An unknown ID leaves Target null but keeps the parsed ready flag and index. A known
            // target with an out-of-range point index is dropped.
            if (target != null &&
                (target.LockablePoints == null || pointIndex < 0 || pointIndex >= target.LockablePoints.Length))
                continue;

            result[i].Target = target;
            result[i].IsReady = isReady;
            result[i].SelectedLockablePointIndex = pointIndex;
        }

        return result;
    }
}
