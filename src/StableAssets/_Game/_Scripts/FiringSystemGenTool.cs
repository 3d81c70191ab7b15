/*
 * Holds the editable settings of a weapon's firing system for an editor-side generator and keeps
 * per-mark weapon effect components in step with them. Each of four marks has, separately for Yin
 * and Yan, a requested effect count, an enum array naming the chosen effect types, a list of the
 * WeaponEffect components created for them and a list of foldout flags. The Update methods resize
 * these together and add or destroy components under a "WeaponEffect" child of the mark holder
 * supplied by the parent WeaponGenHolder, so SetParent must be called before any method that
 * touches components or holders. Settings move between tools with CopyFSGenTool, and to or from a
 * runtime FiringSystem with CopyToFiringSystem and CopyFromFiringSystem; the latter can also
 * rebuild the effect data from components already in the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FiringSystemGenTool
{
    /// <summary>
    /// SelectAWeapon is the placeholder; WeaponGenHolder.UpdateFiringSystemType builds a plain
    /// FiringSystemGenTool for it and a matching subclass for each other value.
    /// </summary>
    public enum FiringSystemEnum
    {
        SelectAWeapon,
        Beam,
        ShortTimeBeam,
        LinecastWeapon,
        ProjectileLauncher,
        InstantWeapon,
    }

    /// <summary>
    /// Values other than SelectAnEffect double as component type names: UpdateSelectedEffect adds a
    /// component by the value's name and ConvertWeaponEffectToEnum parses a component's type name
    /// back, so renaming either side breaks the round trip.
    /// </summary>
    public enum WeaponEffectsEnum
    {
        /// <summary>
        /// Placeholder meaning no effect chosen; as the first value it is also the default, so
        /// slots added by Array.Resize start here.
        /// </summary>
        SelectAnEffect,

        PunctualDamage,
        ContinuousDamage,

        PunctualHealing,
        ContinuousHealing,

        PunctualAddAmmo,
        PunctualAddEnergy,
        WeaponMod,
    }


    public const float COLUMN_WIDTH = 300f;

    public FiringSystem.WeaponTypes WeaponType;
    public FiringSystem.TargetManagements YinTargetManagement;
    public FiringSystem.TargetManagements YanTargetManagement;
    public bool UseSameWeaponEffect;
    public bool IsRemote;
    /// <summary>
    /// Count edited in the inspector; UpdateRemotePosArraySize applies it to RemotePosList.
    /// </summary>
    public int NbRemotePos;
    public Vector3[] RemotePosList = new Vector3[0];

    public bool Aiming = true;
    /// <summary>
    /// Exposed through EnableAimingAnim and written to FiringSystem.EnableAimingAnim.
    /// </summary>
    private bool m_enableAimingAnim = true;
    public bool YinTargetRequired;
    public bool YanTargetRequired;
    public bool YinLoseLockAfterFire;
    public bool YanLoseLockAfterFire;
    public bool ShootOnce;
    public bool EffectDoneByLocalPlayer;
    public bool EffectDoneByBoth;
    public bool EffectTriggersPulse;
    public bool AlternateShotStart;

    /// <summary>
    /// Requested effect count per mark; UpdateWeaponEffectsArraySize grows or shrinks the matching
    /// enum array, effect list and foldout list to this value.
    /// </summary>
    public int[] NB_YinEffectsCount = new int[4];
    public int[] NB_YanEffectsCount = new int[4];

    public WeaponEffectsEnum[][] YinWeaponEffectsEnum = new WeaponEffectsEnum[4][]; // 4 marks, n effect per marks
    public WeaponEffectsEnum[][] YanWeaponEffectsEnum = new WeaponEffectsEnum[4][]; // 4 marks, n effect per marks
    /// <summary>
    /// One component per enum slot, kept at the same length as that mark's enum array; a null entry
    /// means the slot has no component yet.
    /// </summary>
    public List<WeaponEffect>[] YinEffects = new List<WeaponEffect>[4];
    public List<WeaponEffect>[] YanEffects = new List<WeaponEffect>[4];
    
    //Editor
    public bool GeneralParamsFoldOut = true;
    public bool YinFoldOut;
    public bool YanFoldOut;
    /// <summary>
    /// One foldout flag per effect slot, the same length as that mark's effect list.
    /// </summary>
    public List<bool>[] YinEffectFoldOuts = new List<bool>[4];
    public List<bool>[] YanEffectFoldOuts = new List<bool>[4];

    /// <summary>
    /// Owner that supplies the mark holders and destroys components; null until SetParent is
    /// called.
    /// </summary>
    private WeaponGenHolder m_parent;


    /// <summary>
    /// Fills every mark with empty arrays and lists so the Update and Copy methods can index any of
    /// the four marks without null checks.
    /// </summary>
    public FiringSystemGenTool()
    {
        for (int i = 0; i < YinWeaponEffectsEnum.Length; i++)
        {
            YinWeaponEffectsEnum[i] = new WeaponEffectsEnum[0];
            YanWeaponEffectsEnum[i] = new WeaponEffectsEnum[0];

            YinEffects[i] = new List<WeaponEffect>();
            YanEffects[i] = new List<WeaponEffect>();

            YinEffectFoldOuts[i] = new List<bool>();
            YanEffectFoldOuts[i] = new List<bool>();
        }
    }


    /// <summary>
    /// Hook for subclasses; WeaponGenHolder calls it right after swapping in a new tool.
    /// </summary>
    public virtual void Init()
    {
    }

    #region UGUI


    public void SetParent(WeaponGenHolder _parent)
    {
        m_parent = _parent;
    }

    /// <summary>
    /// Update the size of the selected enum array, and also handle if new weapon effect holder or destroy it if there is no more holder
    /// </summary>
    /// <param name="_markID"></param>
    /// <param name="_mode">0 => Yin, 1 => Yan</param>
    public void UpdateWeaponEffectsArraySize(int _markID, int _mode)
    {
        // Mode 0 selects the Yin collections and any other value the Yan ones; the target count is
        // compared with the current enum array length, which the effect and foldout lists are
        // expected to match.
        int newEffectCount = _mode == 0 ? NB_YinEffectsCount[_markID] : NB_YanEffectsCount[_markID];
        int oldCount = _mode == 0 ? YinWeaponEffectsEnum[_markID].Length : YanWeaponEffectsEnum[_markID].Length;
        var effects = _mode == 0 ? YinEffects[_markID] : YanEffects[_markID];
        var foldouts = _mode == 0 ? YinEffectFoldOuts[_markID] : YanEffectFoldOuts[_markID];

        // Update List
        if (newEffectCount != oldCount)
        {
            // Each pass moves delta one step toward zero while removing or appending one slot:
            // going from 3 to 1 gives delta -2, so the last slot is removed twice; going from 0 to
            // 2 appends two null effects with open foldouts.
            int delta = newEffectCount - oldCount;

            while (Mathf.Abs(delta) != 0)
            {
                if (newEffectCount < oldCount)
                {
                    // A removed slot's component is destroyed before its entry goes, so it does
                    // not stay on the holder without a list entry.
                    WeaponEffect we = effects[effects.Count - 1];
                    if (we) { m_parent.DestroyWeaponEffectComponent(ref we); }
                    effects.RemoveAt(effects.Count - 1);
                    foldouts.RemoveAt(foldouts.Count - 1);
                }
                else
                {
                    effects.Add(null);
                    foldouts.Add(true);
                }

                delta += (newEffectCount > oldCount) ? -1 : 1;
            }


            // The holder child is created when the mark goes from no effects to some, because
            // UpdateSelectedEffect adds components to it, and it is destroyed together with its
            // components when the count drops to zero.
            Transform markHolder = _mode == 0 ? m_parent.YinHolders[_markID] : m_parent.YanHolders[_markID];
            Transform weaponEffectHolder = markHolder.Find("WeaponEffect");

            if (oldCount == 0)
            {
                if (weaponEffectHolder == null)
                {
                    GameObject newWeaponEffectHolder = new GameObject("WeaponEffect");
                    newWeaponEffectHolder.transform.parent = markHolder;
                } 
            }
            else if (newEffectCount == 0 && weaponEffectHolder)
            {
                m_parent.DestroyWeaponEffectHolder(ref weaponEffectHolder);
            }

            // Update Array
            if (_mode == 0)
            {
                // Array.Resize keeps the enum choices that still fit.
                Array.Resize(ref YinWeaponEffectsEnum[_markID], newEffectCount);
            }
            else
            {
                Array.Resize(ref YanWeaponEffectsEnum[_markID], newEffectCount);
            }
        }
    }

    /// <summary>
    /// Brings the component in one slot in line with its enum value: the placeholder destroys any
    /// existing component, while a real effect replaces it with a new component of that name on the
    /// mark's "WeaponEffect" child, which must already exist.
    /// </summary>
    public void UpdateSelectedEffect(int _markID, int _mode, int _effectIndex)
    {
        var effects = _mode == 0 ? YinEffects[_markID] : YanEffects[_markID];
        var enums = _mode == 0 ? YinWeaponEffectsEnum[_markID] : YanWeaponEffectsEnum[_markID];

        if (enums[_effectIndex] == WeaponEffectsEnum.SelectAnEffect) // If Select an Effect is selected
        {
            if (effects[_effectIndex])
            {
                WeaponEffect we = effects[_effectIndex];
                m_parent.DestroyWeaponEffectComponent(ref we);
                effects[_effectIndex] = null;
            }
        }
        else
        {
            // If there is previous component, destoy it    
            if (effects[_effectIndex] != null)
            {
                WeaponEffect we = effects[_effectIndex];
                m_parent.DestroyWeaponEffectComponent(ref we);
                effects[_effectIndex] = null;
            }
            // Add new WeaponEffect
            effects[_effectIndex] = ((_mode == 0) ? m_parent.YinHolders[_markID] : m_parent.YanHolders[_markID]).Find("WeaponEffect").gameObject.AddComponent(enums[_effectIndex].ToString()) as WeaponEffect;
        }
    }
    
    /// <summary>
    /// Array.Resize keeps existing positions and fills added ones with Vector3.zero; a negative
    /// count makes it throw.
    /// </summary>
    public void UpdateRemotePosArraySize()
    {
        if (NbRemotePos != RemotePosList.Length)
        {
            Array.Resize(ref RemotePosList, NbRemotePos);
            NbRemotePos = RemotePosList.Length;
        }
    }
    #endregion

    #region Copy
    /// <summary>
    /// Copies settings, parent and per-mark data from one tool into another so that switching to a
    /// different tool subclass keeps the editor state; the parent is copied first because
    /// CopyArrays destroys the target's old components through it.
    /// </summary>
    public static void CopyFSGenTool(ref FiringSystemGenTool _to, FiringSystemGenTool _from)
    {
        _to.m_parent = _from.m_parent;
        _to.WeaponType = _from.WeaponType;
        _to.YinTargetManagement = _from.YinTargetManagement;
        _to.YanTargetManagement = _from.YanTargetManagement;
        _to.GeneralParamsFoldOut = _from.GeneralParamsFoldOut;
        _to.UseSameWeaponEffect = _from.UseSameWeaponEffect;

        _to.IsRemote = _from.IsRemote;

        _to.Aiming = _from.Aiming;
        _to.m_enableAimingAnim = _from.m_enableAimingAnim;
        _to.YinTargetRequired = _from.YinTargetRequired;
        _to.YanTargetRequired = _from.YanTargetRequired;
        _to.YinLoseLockAfterFire = _from.YinLoseLockAfterFire;
        _to.YanLoseLockAfterFire = _from.YanLoseLockAfterFire;
        _to.ShootOnce = _from.ShootOnce;

        _to.EffectDoneByLocalPlayer = _from.EffectDoneByLocalPlayer;
        _to.EffectDoneByBoth = _from.EffectDoneByBoth;

        _to.EffectTriggersPulse = _from.EffectTriggersPulse;
        _to.AlternateShotStart = _from.AlternateShotStart;
        
        CopyArrays(ref _to, _from);

        _to.YinFoldOut = _from.YinFoldOut;
        _to.YanFoldOut = _from.YanFoldOut;
    }

    /// <summary>
    /// Counts, enum choices and foldouts go into arrays and lists owned by the target, but the
    /// effect lists receive the same component references as the source, so both tools then point
    /// at the same components.
    /// </summary>
    private static void CopyArrays(ref FiringSystemGenTool _to, FiringSystemGenTool _from)
    {
        // Remote Pos
        if (_to.NbRemotePos != _from.NbRemotePos) { Array.Resize(ref _to.RemotePosList, _from.NbRemotePos); }
        for (int i = 0; i < _from.RemotePosList.Length; i++)
        {
            _to.RemotePosList[i] = _from.RemotePosList[i];
        }
        _to.NbRemotePos = _to.RemotePosList.Length;

        // Count Effects
        if (_to.NB_YinEffectsCount.Length != _from.NB_YinEffectsCount.Length) { Array.Resize(ref _to.NB_YinEffectsCount, _from.NB_YinEffectsCount.Length); }
        for (int i = 0; i < _from.NB_YinEffectsCount.Length; i++)
        {
            _to.NB_YinEffectsCount[i] = _from.NB_YinEffectsCount[i];
        }

        if (_to.NB_YanEffectsCount.Length != _from.NB_YanEffectsCount.Length) { Array.Resize(ref _to.NB_YanEffectsCount, _from.NB_YanEffectsCount.Length); }
        for (int i = 0; i < _from.NB_YanEffectsCount.Length; i++)
        {
            _to.NB_YanEffectsCount[i] = _from.NB_YanEffectsCount[i];
        }


        // Effects
        for (int i = 0; i < 4; i++)
        {
            // Set Effects Enum
            if (_to.YinWeaponEffectsEnum[i].Length != _from.YinWeaponEffectsEnum[i].Length) { Array.Resize(ref _to.YinWeaponEffectsEnum[i], _from.YinWeaponEffectsEnum[i].Length); }
            for (int j = 0; j < _from.YinWeaponEffectsEnum[i].Length; j++)
            {
                _to.YinWeaponEffectsEnum[i][j] = _from.YinWeaponEffectsEnum[i][j];
            }
            if (_to.YanWeaponEffectsEnum[i].Length != _from.YanWeaponEffectsEnum[i].Length) { Array.Resize(ref _to.YanWeaponEffectsEnum[i], _from.YanWeaponEffectsEnum[i].Length); }
            for (int j = 0; j < _from.YanWeaponEffectsEnum[i].Length; j++)
            {
                _to.YanWeaponEffectsEnum[i][j] = _from.YanWeaponEffectsEnum[i][j];
            }


            //// Destroy Old effects
            WeaponEffect we = null;
            // The target's previous components are destroyed before its lists take the source's
            // references; when the target is a freshly constructed tool these lists are empty and
            // nothing is destroyed.
            for (int j = 0; j < _to.YinEffects[i].Count; j++)
            {
                we = _to.YinEffects[i][j];
                _to.m_parent.DestroyWeaponEffectComponent(ref we);
                _to.YinEffects[i][j] = null;
            }
            _to.YinEffects[i].Clear();

            for (int j = 0; j < _from.YinEffects[i].Count; j++)
            {
                _to.YinEffects[i].Add(_from.YinEffects[i][j]);
            }



            for (int j = 0; j < _to.YanEffects[i].Count; j++)
            {
                we = _to.YanEffects[i][j];
                _to.m_parent.DestroyWeaponEffectComponent(ref we);
                _to.YanEffects[i][j] = null;
            }
            _to.YanEffects[i].Clear();

            for (int j = 0; j < _from.YanEffects[i].Count; j++)
            {
                _to.YanEffects[i].Add(_from.YanEffects[i][j]);
            }

            // EffectEditor Editor
            _to.YinEffectFoldOuts[i].Clear();
            for (int j = 0; j < _from.YinEffectFoldOuts[i].Count; j++)
            {
                _to.YinEffectFoldOuts[i].Add(_from.YinEffectFoldOuts[i][j]);
            }

            _to.YanEffectFoldOuts[i].Clear();
            for (int j = 0; j < _from.YanEffectFoldOuts[i].Count; j++)
            {
                _to.YanEffectFoldOuts[i].Add(_from.YanEffectFoldOuts[i][j]);
            }
        }
    }
    #endregion

    #region Convert between firing system
    /// <summary>
    /// Writes the settings into a runtime FiringSystem; RemotePosList is handed over by reference,
    /// so in-place edits to positions show on both, while a later resize creates a new array that
    /// the FiringSystem does not see.
    /// </summary>
    public virtual void CopyToFiringSystem(ref FiringSystem _to)
    {
        _to.WeaponType = WeaponType;
        _to.YinTargetManagement = YinTargetManagement;
        _to.YanTargetManagement = YanTargetManagement;
        _to.UseSameWeaponEffect = UseSameWeaponEffect;
        _to.IsRemote = IsRemote;
        _to.m_remotePosition = RemotePosList;

        _to.Aiming = Aiming;
        _to.EnableAimingAnim = m_enableAimingAnim;
        _to.YinTargetRequired = YinTargetRequired;
        _to.YanTargetRequired = YanTargetRequired;
        _to.YinLoseLockAfterFire = YinLoseLockAfterFire;
        _to.YanLoseLockAfterFire = YanLoseLockAfterFire;

        _to.EffectDoneByLocalPlayer = EffectDoneByLocalPlayer;
        _to.EffectDoneByBoth = EffectDoneByBoth;

        _to.EffectTriggersPulse = EffectTriggersPulse;
        _to.AlternateShotStart = AlternateShotStart;
    }

    /// <summary>
    /// Reads settings back from a runtime FiringSystem; ShootOnce comes from its WeaponMount, and
    /// the remote position array is shared by reference, with NbRemotePos synced to it so
    /// UpdateRemotePosArraySize sees no pending change.
    /// </summary>
    public virtual void CopyFromFiringSystem(FiringSystem _from, bool _linkWeaponEffects = false)
    {
        WeaponType = _from.WeaponType;
        YinTargetManagement = _from.YinTargetManagement;
        YanTargetManagement = _from.YanTargetManagement;
        UseSameWeaponEffect = _from.UseSameWeaponEffect;
        IsRemote = _from.IsRemote;
        RemotePosList = _from.m_remotePosition;
        NbRemotePos = RemotePosList.Length;

        Aiming = _from.Aiming;
        m_enableAimingAnim = _from.EnableAimingAnim;
        YinTargetRequired = _from.YinTargetRequired;
        YanTargetRequired = _from.YanTargetRequired;
        ShootOnce = _from.WeaponMount.ShootOnce;
        YinLoseLockAfterFire = _from.YinLoseLockAfterFire;
        YanLoseLockAfterFire = _from.YanLoseLockAfterFire;

        EffectDoneByLocalPlayer = _from.EffectDoneByLocalPlayer;
        EffectDoneByBoth = _from.EffectDoneByBoth;

        EffectTriggersPulse = _from.EffectTriggersPulse;
        AlternateShotStart = _from.AlternateShotStart;

        if (_linkWeaponEffects)
        {
            LinkWeaponEffects(_from);
        }
    }

    /// <summary>
    /// Rebuilds the per-mark effect data from WeaponEffect components found under each mark's
    /// "WeaponEffect" child, deriving each enum from the component's type name and starting every
    /// foldout closed. Marks without that child are left as they are, and found components are
    /// appended to whatever the effect list already holds.
    /// </summary>
    private void LinkWeaponEffects(FiringSystem _from)
    {
        Transform[] markHolder = null;
        WeaponEffect[] weapEffects = null; // Weapon effects component found on Holders
        Transform effectHolder = null;

        int nbMode = UseSameWeaponEffect ? 1 : 2; // Handle mode, 2 if Yin and Yan effects, 1 if they are the same
        for (int i = 0; i < nbMode; i++) // Loop on mode
        {
            markHolder = GetModeHolders(i); // Get the Mark holder (Yin or Yan)
            for (int j = 0; j < markHolder.Length; j++) // Loop on Marks
            {
                effectHolder = markHolder[j].Find("WeaponEffect"); // Get effectHolder
                if (effectHolder)
                {
                    // Example: a holder carrying two effect components sets the count to 2,
                    // resizes the enum array to 2 and adds two closed foldouts.
                    weapEffects = effectHolder.GetComponentsInChildren<WeaponEffect>(); // get effects components
                    GetNB_EffectCount(i)[j] = weapEffects.Length;
                    GetModeEffects(i)[j].AddRange(weapEffects); // fill Effects
                    Array.Resize(ref GetModeEffectEnums(i)[j], weapEffects.Length); // Resize Enums array
                    GetModeEffectFoldouts(i)[j].Clear();
                    for (int k = 0; k < weapEffects.Length; k++)
                    {
                        GetModeEffectEnums(i)[j][k] = ConvertWeaponEffectToEnum(weapEffects[k]); // Fill Enums with corresponding enum
                        GetModeEffectFoldouts(i)[j].Add(false);
                    }
                }
            }
        }
    }
    #endregion


    #region Getters&Setters

    public bool EnableAimingAnim
    {
        get { return m_enableAimingAnim; }
        set { m_enableAimingAnim = value; }
    }

    #endregion



    #region Utilities

    /// <summary>
    /// Mode 0 returns the Yin collection and any other value the Yan one, matching
    /// UpdateWeaponEffectsArraySize.
    /// </summary>
    int[] GetNB_EffectCount(int _mode)
    {
        return _mode == 0 ? NB_YinEffectsCount : NB_YanEffectsCount;
    }

    WeaponEffectsEnum[][] GetModeEffectEnums(int _mode)
    {
        return _mode == 0 ? YinWeaponEffectsEnum : YanWeaponEffectsEnum;
    }

    List<bool>[] GetModeEffectFoldouts(int _mode)
    {
        return _mode == 0 ? YinEffectFoldOuts : YanEffectFoldOuts;
    }

    List<WeaponEffect>[] GetModeEffects(int _mode)
    {
        return _mode == 0 ? YinEffects : YanEffects;
    }

    Transform[] GetModeHolders(int _mode)
    {
        // Reads the parent's holders, so SetParent and the parent's holder lookup must have run
        // first.
        return _mode == 0 ? m_parent.YinHolders : m_parent.YanHolders;
    }


    /// <summary>
    /// Enum.Parse throws if the text from GetType().ToString() is not a member name, as for a
    /// WeaponEffect subclass without a matching value.
    /// </summary>
    WeaponEffectsEnum ConvertWeaponEffectToEnum(WeaponEffect _effect)
    {
        return (WeaponEffectsEnum)Enum.Parse(typeof(WeaponEffectsEnum), _effect.GetType().ToString());
    }
    #endregion
}
