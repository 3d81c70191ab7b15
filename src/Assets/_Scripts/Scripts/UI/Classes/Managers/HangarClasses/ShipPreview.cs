/*
 * Builds the hangar's 3D preview of the ship being configured by taking part visuals from a shared
 * VisualLoader, parenting them into the preview hierarchy and handing replaced ones back to the
 * loader. RefreshShipPreview passes each entry of the part list to LoadPartVisual. That method
 * swaps a visual only when its ID changed, then attaches the cockpit, wings and thrusters to
 * anchor transforms found on the hull (thrusters also use the wings). A dependant whose parent is
 * not loaded yet stays detached, and a later call retries it. For the GUANTRI species, Update
 * fades the hull's two energy-flux renderers through gradients chosen by display mode and device
 * part.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ShipPreview : PartHolderPart
{
	#region attributes
	/// <summary>
	/// Shared pool that supplies part visuals and takes back replaced ones.
	/// </summary>
	private VisualLoader	m_visualLoader;
	
	/// <summary>
	/// Part ID currently shown in each part-type slot. On the DEVICE slot, 0 means no device is
	/// loaded.
	/// </summary>
	private int				[]m_currentLoadedPart = new int[13];
	/// <summary>
	/// Per slot, whether the visual is attached to its anchor. Replacing a parent part clears it,
	/// so the next load call re-attaches the dependant.
	/// </summary>
	private bool			[]m_partPositioned = new bool[13];

	private Part.SpeciesID	m_currentShipSpecie;

	//Preview
	private int				m_currentDisplayedMode;

	//NodeParent
	private Transform		m_previewHolder;
	private Transform		m_shipPreview;
	/// <summary>
	/// Parking parent for detached sub-parts; they are deactivated while they sit here.
	/// </summary>
	private Transform		m_tempHolder;

	// CurrentShipVisual
	private	Transform		m_hull;
	private Transform		m_cockpit;
	private Transform		[]m_wings = new Transform[2];
	private Transform		[]m_thrusters = new Transform[6];

	// Special Blocks
	private int				m_currentDeviceID;
	/// <summary>
	/// Energy-flux renderers found on a GUANTRI hull, indexed by display mode (0 or 1).
	/// </summary>
	private Renderer		[]m_energyFlux = new Renderer[2];
	/// <summary>
	/// Renderer being faded right now; it switches to the new mode's renderer halfway through a
	/// mode change.
	/// </summary>
	private Renderer		m_currentEnergyFlux;
	public Gradient			DefaultFluxColor;
	/// <summary>
	/// Yin and yan gradients taken from the loaded device, indexed like m_energyFlux. Both are null
	/// when no device is loaded.
	/// </summary>
	private Gradient		[]m_energyFluxColorG = new Gradient[2];
	private Gradient		m_currentGradient;
	public float			SwitchSpeed = 0.5f;
	/// <summary>
	/// Counts down from SwitchSpeed while a fade runs. A value of zero or less means no fade is in
	/// progress.
	/// </summary>
	private float			m_changeColorTimer;
	/// <summary>
	/// False while the old flux fades out (gradient 0→1), true while the new one fades in (gradient
	/// 1→0).
	/// </summary>
	private bool			m_increase;

	// Shield gradien
	private Transform		m_hullShield;
	/// <summary>
	/// Last part type passed to ChangeFocusedPartType; -1 until one is chosen.
	/// </summary>
	private int				m_focusedPartType = -1;
	private Transform		[]m_wingsShield = new Transform[2];

	// Thrusters
	private ThrusterFX		[]m_thrustersFX = new ThrusterFX[6];
	public Thrusters.SpeedState FocusedThrustersSpeed = Thrusters.SpeedState.FAST;
	#endregion


	#region MonoBehaviour
	void Awake()
	{
		// Runs PartHolderPart's setup before the preview nodes are looked up by name.
		base.Awake();
		m_visualLoader = GameObject.Find("PartsVisualHolder").GetComponent<VisualLoader>();
		m_previewHolder		= GameObject.Find("HangarShipPreview").transform;

		// The preview and temp holders are looked up only under the found root.
		if (m_previewHolder)
		{
			m_shipPreview		= m_previewHolder.Find("PreviewHolder");
			m_tempHolder		= m_previewHolder.Find("TempHolder");
		}
	}

	//============================================
	void Start()
	{
		// The preview starts hidden until ShowPreview(true) is called.
		m_previewHolder.gameObject.SetActive(false);
	}

	//============================================
	void Update()
	{
		// Two-phase fade. With SwitchSpeed 0.5, after 0.25 s the old flux shows Evaluate(1 -
		// 0.25/0.5) = Evaluate(0.5). When the timer reaches 0, the timer restarts and the new
		// mode's flux runs back from 1 to 0.
		if (m_changeColorTimer > 0.0f)
		{
			m_changeColorTimer -= Time.deltaTime;
			if (m_increase)
				m_currentEnergyFlux.material.color = m_currentGradient.Evaluate(m_changeColorTimer / SwitchSpeed);
			else
			{
				m_currentEnergyFlux.material.color = m_currentGradient.Evaluate(1.0f - m_changeColorTimer / SwitchSpeed);
				// End of the fade-out phase: retarget to the new mode's renderer and gradient.
				if (m_changeColorTimer <= 0.0f)
				{
					m_increase = true;
					m_changeColorTimer = SwitchSpeed;

					m_currentEnergyFlux = m_energyFlux[m_currentDisplayedMode];
					// Falls back to DefaultFluxColor when no device is loaded or its gradient is
					// missing.
					m_currentGradient = (m_currentLoadedPart[(int)Part.PartTypeIDs.DEVICE] != 0 && m_energyFluxColorG[m_currentDisplayedMode] != null) ? m_energyFluxColorG[m_currentDisplayedMode] : DefaultFluxColor;
				}
			}
		}
	}
	#endregion

	#region Loading
	/// <summary>
	/// Coroutine: records the species, waits one frame, then loads every part and reapplies the
	/// focus.
	/// </summary>
	public IEnumerator RefreshShipPreview(int _specieID, int _mode, ShipInfo.PartID_Mark[] _parts)
	{
		m_currentShipSpecie = (Part.SpeciesID)_specieID;
		yield return null;

		// A mode change starts a fade only for GUANTRI. m_currentEnergyFlux still points at the
		// old mode's renderer, so the fade-out phase dims that one.
		if (m_currentDisplayedMode != _mode)
		{
			m_currentDisplayedMode		= _mode;
			m_changeColorTimer			= m_currentShipSpecie == Part.SpeciesID.GUANTRI ? SwitchSpeed : 0.0f;
			m_increase					= false;
		}

		// Each position in _parts is used as the part-type index into the 13-slot arrays.
		for (int i = 0; i < _parts.Length; ++i)
			LoadPartVisual(i, _parts[i].ID);
		// Reapplies the stored focus so freshly loaded shields and thrusters match it.
		ChangeFocusedPartType(m_focusedPartType);
	}

	/// <summary>
	/// Type 5 shows the shield meshes and type 3 switches thrusters to FocusedThrustersSpeed. Any
	/// other value hides the shields and idles the thrusters.
	/// </summary>
	public void ChangeFocusedPartType(int _selectedPartType)
	{
		FocusOnShields(_selectedPartType == 5);
		FocusOnThrusters(_selectedPartType == 3);
		m_focusedPartType = _selectedPartType;
	}
	

	//================================================================
	private void LoadPartVisual(int _partType, int _id)
	{
		// Check if ID is the current one for the part type
		bool	IDChanged = _id != m_currentLoadedPart[_partType];
		// Database part type, passed along when a visual is returned to the loader.
		int		dBType = StatsManager.PartPartTypeToDBPartType(_partType);

		// If new ID
		switch(_partType)
		{
			// Hull
			case (int)Part.PartTypeIDs.HULL :
				// A new hull detaches all sub-parts first, because they are children of the old
				// hull's anchors.
				if (IDChanged)
				{
					Transform	newHull = m_visualLoader.GetHullVisual(_id);
					// Remove Old visual
					if (m_hull != null)
					{
						UnpositionSubParts(_partType);
						m_visualLoader.PutVisualBack(m_hull, m_currentLoadedPart[_partType], dBType);
					}
					// Load new visual
					if (newHull)
					{
						// Reparent, activate, reset transform, find shield and Energy fluxes
						newHull.parent = m_shipPreview;
						newHull.gameObject.SetActive(true);
						newHull.ResetLocal();
						// Shields and energy flux are searched on the new hull only, and the
						// energy flux only for GUANTRI.
						FindHullShield(newHull);
						if (m_currentShipSpecie == Part.SpeciesID.GUANTRI)
							FindEnergyFlux(newHull);
					}
					// Update position checker
					m_partPositioned[_partType] = newHull != null;
					// Update storage
					m_hull = newHull;
				}
				break;
			// Cockpit
			case (int)Part.PartTypeIDs.COCKPIT :
				// The cockpit is swapped here, but only attached further down once a hull exists.
				if (IDChanged)
				{
					Transform	newCockpit = m_visualLoader.GetCockpitVisual(_id);
					// Remove Old visual
					if (m_cockpit != null)
					{
						// The slot is marked unattached so the check below positions the new
						// cockpit.
						m_partPositioned[_partType] = false;
						m_visualLoader.PutVisualBack(m_cockpit, m_currentLoadedPart[_partType], dBType);
					}
					
					// Update storage
					m_cockpit = newCockpit;
				}
				// Without a hull the flag stays false, and a later call with the same ID attaches
				// the cockpit.
				if (m_hull && m_cockpit && !m_partPositioned[_partType])
				{
					PositionCockpit(m_cockpit);
					m_partPositioned[_partType] = true;
				}
				break;
			// Wings
			case (int)Part.PartTypeIDs.WINGS :
				if (IDChanged)
				{
					// The loader's array is copied into m_wings; slots beyond m_wings.Length are
					// ignored.
					Transform[] newWings = m_visualLoader.GetWingsVisual(_id);
					// Remove Old visual
					if (m_wings[0] != null)
					{
						// Old wings carry the thruster anchors, so dependent slots are detached
						// before the wings are returned.
						UnpositionSubParts(_partType);
						for (int i = 0; i < m_wings.Length; ++i)
						{
							m_visualLoader.PutVisualBack(m_wings[i], m_currentLoadedPart[_partType], dBType);
							m_wings[i] = newWings[i];
						}
					}
					else
					{
						for (int i = 0; i < m_wings.Length; ++i)
							m_wings[i] = newWings[i];
					}
					//find shield
					FindWingsShield(m_wings);
				}
				// Wings need a hull for their Wing1/Wing2 anchors.
				if (m_hull && m_wings[0] && !m_partPositioned[_partType])
				{
					PositionWings(m_wings);
					m_partPositioned[_partType] = true;
				}
				break;
			// Thrusters
			case (int)Part.PartTypeIDs.THRUSTERS :
				if (IDChanged)
				{
					// Thrusters are replaced slot by slot, following the same pattern as the
					// wings.
					Transform[] newThrusters = m_visualLoader.GetThrustersVisual(_id);
					// Remove Old visual
					if (m_thrusters[0] != null)
					{
						m_partPositioned[_partType] = false;
						for (int i = 0; i < m_thrusters.Length; ++i)
						{
							m_visualLoader.PutVisualBack(m_thrusters[i], m_currentLoadedPart[_partType], dBType);
							m_thrusters[i] = newThrusters[i];
						}
					}
					else
					{
						for (int i = 0; i < m_thrusters.Length; ++i)
							m_thrusters[i] = newThrusters[i];
					}
					// FX lookup is skipped when the loader returned no thrusters.
					if (m_thrusters[0] != null)
						FindThrustersFX(m_thrusters);
				}
				// Thrusters 0–1 sit on hull anchors and 2–5 on wing anchors, so both parents must
				// exist.
				if (m_hull && m_wings[0] && m_thrusters[0] && !m_partPositioned[_partType])
				{
					PositionThrusters(m_thrusters);
					m_partPositioned[_partType] = true;
				}
				break;
			//Special
			case (int)Part.PartTypeIDs.DEVICE :
				// Devices change the preview only for GUANTRI; other species just record the ID
				// below.
				if (IDChanged && m_currentShipSpecie == Part.SpeciesID.GUANTRI)
				{
					bool	changeGradient = false;

					if (_id != 0)
					{
						// Gives the fade a gradient to start from when a device arrives first.
						if (m_currentGradient == null)
							m_currentGradient = DefaultFluxColor;

						// The device's species prefab is loaded by ID to read its yin/yan
						// gradients.
						Transform		tempSpecies = (Transform)Resources.Load("_Parts/_Species/" + _id, typeof(Transform));
						YinYangSwitch	yinyang = tempSpecies.transform.Find("Mark1/Yin/WeaponEffect").GetComponent<YinYangSwitch>();
						
						// Gradients are compared by reference, so a fade restarts only when a
						// different gradient object arrives.
						if (m_energyFluxColorG[0] != yinyang.YinColorG)
						{
							m_energyFluxColorG[0] = yinyang.YinColorG;
							changeGradient = true;
						}
						if (m_energyFluxColorG[1] != yinyang.YanColorG)
						{
							m_energyFluxColorG[1] = yinyang.YanColorG;
							changeGradient = true;
						}
					}
					else
					{
						// Removing the device restarts the fade only if a gradient was in use.
						changeGradient = m_currentGradient != null;
						m_energyFluxColorG[0] = null;
						m_energyFluxColorG[1] = null;
					}
					if (changeGradient)
					{
						// Starts the fade-out phase from the top so Update moves to the new
						// gradient.
						m_changeColorTimer = SwitchSpeed;
						m_increase = false;
					}
				}
				break;
		}
		// Recorded on every call, even when the ID did not change or the species ignores the slot.
		m_currentLoadedPart[_partType] = _id;
	}

	

	/// <summary>
	/// Clears the given slot and every slot with a higher index. Which parts get detached therefore
	/// follows the value order of Part.PartTypeIDs.
	/// </summary>
	private void UnpositionSubParts(int _currentPartType)
	{
		m_partPositioned[_currentPartType] = false;
		for (int i = 12; i > _currentPartType; --i)
		{
			m_partPositioned[i] = false;

			switch (i)
			{
				 case (int)Part.PartTypeIDs.COCKPIT :
					if (m_cockpit)
					{
						// Parked and hidden rather than returned: the part is still loaded, only
						// its anchor is gone.
						m_cockpit.parent = m_tempHolder;
						m_cockpit.gameObject.SetActive(false);
					}
					break;
				case (int)Part.PartTypeIDs.WINGS :
					if (m_wings[0])
						for (int j = 0; j < m_wings.Length; ++j)
						{
							m_wings[j].parent = m_tempHolder;
							m_wings[j].gameObject.SetActive(false);
	}
					break;
				case (int)Part.PartTypeIDs.THRUSTERS :
					if (m_thrusters[0])
						for (int j = 0; j < m_thrusters.Length; ++j)
						{
							m_thrusters[j].parent = m_tempHolder;
							m_thrusters[j].gameObject.SetActive(false);
						}
					break;
			}
		}
	}

	//================================================================
	private void PositionCockpit(Transform _cockpit)
	{
		// The anchor may sit anywhere below the hull, hence the recursive search.
		_cockpit.parent = m_hull.FindInAllChildren("Cockpit");
		_cockpit.ResetLocal();
		_cockpit.gameObject.SetActive(true);
	}

	private void PositionWings(Transform []_wings)
	{
		Transform tempEmpty;

		for (int i = 0; i < _wings.Length; ++i)
		{
			// Wing i attaches to hull anchor "Wing"+(i+1), so index 0 uses Wing1 and index 1 uses
			// Wing2.
			_wings[i].parent = m_hull.FindInAllChildren("Wing" + (i + 1));
			_wings[i].gameObject.SetActive(true);
			_wings[i].ResetLocal();

			// An optional helper transform supplies the wing's world rotation.
			tempEmpty = m_hull.FindContains("EmptyW" + (i + 1));
			if (tempEmpty != null)
			{
				_wings[i].rotation = tempEmpty.rotation;
				// The second wing is mirrored. Its local rotation depends on whether the hull has
				// a child whose name contains that text.
				if (i == 1)
				{
					if (m_hull.FindContains("rmature"))
						_wings[i].localRotation = Quaternion.Euler(-90.0f, 180.0f, 0.0f);
					else
						_wings[i].localRotation = Quaternion.Euler(180.0f, 0.0f, 0.0f);
					// Negative scale on every axis mirrors the mesh of the second wing.
					_wings[i].localScale = new Vector3(-1.0f, -1.0f, -1.0f);
				}
			}
		}
	}

	private void PositionThrusters(Transform []_thrusters)
	{
		for (int i = 0; i < _thrusters.Length; ++i)
		{
			// Index mapping: 0–1 go to BodyThruster1–2 on the hull, 2–3 to WingThruster1–2 on
			// wings[0], and 4–5 to WingThruster1–2 on wings[1] (e.g. i=4 gives 4-3=1).
			Transform parentPos = null;
			if (i < 2)
				parentPos = m_hull.FindInAllChildren("BodyThruster" + (i + 1));
			else
			{
				if (i < 4)
					parentPos = m_wings[0].FindInAllChildren("WingThruster" + (i - 1));
				else
					parentPos = m_wings[1].FindInAllChildren("WingThruster" + (i - 3));
			}

			if (parentPos)
			{
				_thrusters[i].parent = parentPos;
				_thrusters[i].ResetLocal();
				// Thrusters on the second wing are flipped to match its mirrored geometry.
				if (i >= 4)
				{
					_thrusters[i].localScale = new Vector3(1.0f, 1.0f, -1.0f);
					_thrusters[i].localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
				}
			}
			else
				_thrusters[i].parent = m_tempHolder;
			// A thruster with no anchor is parked in the temp holder and hidden.
			_thrusters[i].gameObject.SetActive(parentPos != null);
		}
	}

	#endregion

	#region shield effect
	void FindHullShield(Transform _hull)
	{
		if (_hull != null)
		{
			// The shield mesh starts hidden; FocusOnShields reveals it.
			m_hullShield = _hull.FindInAllChildren("shieldBody");
			m_hullShield.gameObject.SetActive(false);
		}
		else
			m_hullShield = null;
	}

	void FindEnergyFlux(Transform visual)
	{
		Transform tempTrans = null;

		// Find and save material of energy fluxes
		tempTrans = visual.FindInAllChildren("gBody1A");
		if (tempTrans)
			m_energyFlux[0] = tempTrans.GetComponent<Renderer>();
		tempTrans = visual.FindInAllChildren("gBody1B");
		if (tempTrans)
			m_energyFlux[1] = tempTrans.GetComponent<Renderer>();

		// Get gradient corresponding to current class
		m_currentEnergyFlux = m_energyFlux[m_currentDisplayedMode];
		// The current gradient follows the device: its own gradient when a device is loaded,
		// otherwise the default.
		m_currentGradient = m_currentLoadedPart[(int)Part.PartTypeIDs.DEVICE] != 0 ? m_energyFluxColorG[m_currentDisplayedMode] : DefaultFluxColor;

		// Set Initial colors //
		if (m_energyFlux[0])
		{
			// The active mode's flux starts at gradient 0 and the other at 1, matching the fade
			// endpoints used in Update.
			if (m_currentDisplayedMode == 0)
				m_energyFlux[0].material.color = m_currentLoadedPart[(int)Part.PartTypeIDs.DEVICE] != 0 && m_energyFluxColorG[0] != null ? m_energyFluxColorG[0].Evaluate(0.0f) : DefaultFluxColor.Evaluate(0.0f);
			else
				m_energyFlux[0].material.color = m_currentLoadedPart[(int)Part.PartTypeIDs.DEVICE] != 0 && m_energyFluxColorG[0] != null ? m_energyFluxColorG[0].Evaluate(1.0f) : DefaultFluxColor.Evaluate(1.0f);
		}
		if (m_energyFlux[1])
		{
			if (m_currentDisplayedMode == 1)
				m_energyFlux[1].material.color = m_currentLoadedPart[(int)Part.PartTypeIDs.DEVICE] != 0 && m_energyFluxColorG[1] != null ? m_energyFluxColorG[1].Evaluate(0.0f) : DefaultFluxColor.Evaluate(0.0f);
			else
				m_energyFlux[1].material.color = m_currentLoadedPart[(int)Part.PartTypeIDs.DEVICE] != 0 && m_energyFluxColorG[1] != null ? m_energyFluxColorG[1].Evaluate(1.0f) : DefaultFluxColor.Evaluate(1.0f);
		}
	}
	void FindWingsShield(Transform []_wings)
	{
		for (int i = 0; i < _wings.Length; ++i)
			if (_wings[i] != null)
			{
				// Each wing's shield mesh is stored and hidden until the shields get focus.
				m_wingsShield[i] = _wings[i].FindInAllChildren("shieldWing");
				m_wingsShield[i].gameObject.SetActive(false);
			}
			else
				m_wingsShield[i] = null;
	}

	private void FindThrustersFX(Transform []_thrusters)
	{
		for (int i = 0; i < _thrusters.Length; ++i)
		{
			// New thrusters start idle, with trails off and VERY_SLOW speed.
			m_thrustersFX[i] = _thrusters[i].Find("ThrusterFX").GetComponent<ThrusterFX>();
			if (m_thrustersFX[i])
			{
				m_thrustersFX[i].SetTrailsEmit(false);
				m_thrustersFX[i].SwitchSpeed(Thrusters.SpeedState.VERY_SLOW);
			}
		}
	}

	public void FocusOnShields(bool _visibleShields)
	{
		if (m_hullShield)
			m_hullShield.gameObject.SetActive(_visibleShields);

		for (int i = 0; i < m_wingsShield.Length; ++i)
			if (m_wingsShield[i])
				m_wingsShield[i].gameObject.SetActive(_visibleShields);
	}

	public void FocusOnThrusters(bool _focus)
	{
		// Only the first FX is checked before the loop runs over all six.
		if (m_thrustersFX[0])
			for (int i = 0; i < m_thrustersFX.Length; ++i)
				m_thrustersFX[i].SwitchSpeed(_focus ? FocusedThrustersSpeed : Thrusters.SpeedState.VERY_SLOW);
	}
	#endregion

	public void ShowPreview(bool _show)
	{
		// Hides or shows the whole preview root, including parked parts.
		m_previewHolder.gameObject.SetActive(_show);
	}
}
