/*
 * Lets the player inspect and re-equip the parts of their ships before a fight, working on
 * editable copies of the ships in Global.LocalPlayerSystem and writing the changes to the database
 * when the hangar closes. Update runs a per-frame state machine: it waits until the ship overview
 * is ready and a user database ID exists, copies the ships, then on each activation selects part
 * type 0 and animates the part overview panel. Selecting a ship, a part type and then a part feeds
 * the part holder, the part list view and the ship overview in that order. Equip and unequip
 * change only the copies and set a per-ship changed flag that CheckShipChanges reads later.
 */
using System.Collections.Generic;
using UnityEngine;

//==============================================================
// Attached : Script for WorkingScenePL
// Description : This script configure and manage the hangar upgrade before fight
//==============================================================
public class Hangar : MonoBehaviour
{
    // Shared logic
    private List<PartInfo> m_currentPartList = new List<PartInfo>();
    /// <summary>
    /// Index of the part type tab shown, from 0 to 12, or -1 when none is selected yet;
    /// RefreshPartListView and the equip paths index the ship's Parts with it.
    /// </summary>
    private int m_lastSelectedPartTypeIndex = -1;

    /// <summary>
    /// Editable copies of the hangar ships; edits stay here until CheckShipChanges writes them to
    /// the originals and the database.
    /// </summary>
    private ShipInfo[] m_playerShipsCopy = new ShipInfo[0];
    /// <summary>
    /// Kept parallel to m_playerShipsCopy, one flag per ship; every resize and compaction must
    /// touch both arrays.
    /// </summary>
    private bool[] m_shipsHaveChanged = new bool[0];
    /// <summary>
    /// Starts true, so the part overview panel is shown first and UpdatePartOverviewDisplay slides
    /// it in or out to match this flag.
    /// </summary>
    private bool m_partOverviewShown = true;
    public enum PanelType
    {
        ShipOverview,
        PartInfo
    }
    public Transform HangarElements;
    public Transform ShipManagementHolder, PartManagementHolder;
    public Transform PartListDisplay, PartOverview;
    private TextBoxWindow m_renameWindow;
    private CreateShipWindow m_createShipWindow;
    private MessageBoxWindow m_disassembleWindow;

    private UIPanel m_partOverviewPanel;
    private GameObject m_closePanelColliders;
    /// <summary>
    /// Stays true until ShowPartListDisplay runs once, and while true a click elsewhere does not
    /// close the overview.
    /// </summary>
    private bool m_forceOverviewDisplay = true;
    private Equip m_equipButton;
    private UIButton m_renameButton, m_disassembleButton;
    private UIPopupList m_shipDDL
            , m_speciesDDL;
    private SelectPartType[] m_partTypeButtons;
    private SelectPartTypeOverview[] m_partTypeOverviewButtons;
    private HangarPartListView m_partListView;
    private PartHolder m_partHolder;
    private ShowAlternateStats m_alternateStatsButton;
    private ShipOverview m_shipOverview;
    private UIButtonClickEvent m_toggleOverview;
    public Color[] SpecieColor = new Color[4];

    /// <summary>
    /// Indexed [species][part type] to give the IDs of the parts of that type; taken once from
    /// StatsManager.PartCatalog on the first activation.
    /// </summary>
    private int[][][] m_partCatalog;

    /// <summary>
    /// Index into m_playerShipsCopy and into the ship dropdown items, which are kept in the same
    /// order.
    /// </summary>
    private int m_lastSelectedShipIndex;
    private int m_lastSelectedSpecieIndex;
    private int m_lastSelectedMarkIndex;

    /// <summary>
    /// True when the part shown in the holder is the one stored in the selected ship's slot;
    /// FindMostRelevantMark uses it to pick the stored mark.
    /// </summary>
    private bool m_isSelectedPartEquiped = false;
    private bool m_catalogInitialized = false;
    private bool m_shipListInitialized = false;
    private bool m_hangarInitialized = false;
    /// <summary>
    /// Remembers whether HangarElements was active last frame, so Update can act once on each
    /// activation and deactivation edge.
    /// </summary>
    private bool m_hangarWasActive = false;
    private bool m_showWingWeapon2 = false;
    /// <summary>
    /// Progress of the panel slide, from 0 to 1, reset at the end of each slide.
    /// </summary>
    private float m_panelDisplayTimer = 0f;
    /// <summary>
    /// Seconds a full slide of the part overview panel takes.
    /// </summary>
    public float DisplayPartOverviewSpeed = 0.5f;

    /// <summary>
    /// Finds the windows and the child components by fixed path names under the holders, so
    /// renaming those objects in the scene breaks these lookups.
    /// </summary>
    private void Awake()
    {
        Global.HangarMenu = this;
        InitWindows();
        InitButtons();
        InitPartDisplay();

        m_shipDDL = ShipManagementHolder.Find("ShipSelectionPanel/ShipSelection").GetComponent<UIPopupList>();
        m_partHolder = PartManagementHolder.Find("PartHolder").GetComponent<PartHolder>();
        m_alternateStatsButton = PartManagementHolder.Find("AltStatsButton").GetComponent<ShowAlternateStats>();
        m_shipOverview = ShipManagementHolder.Find("ShipOverview").GetComponent<ShipOverview>();
        m_partListView = PartListDisplay.GetComponent<HangarPartListView>();
        m_toggleOverview = PartManagementHolder.Find("ToggleOverview").GetComponent<UIButtonClickEvent>();
    }


    /// <summary>
    /// Part type buttons are wired here rather than in Awake, after all components have run their
    /// own Awake.
    /// </summary>
    private void Start()
    {        
        InitPartTypeButtons();
        m_renameWindow.Hide();

        // The hangar UI stays visible only in the WorkingScenePL scene.
        if(Application.loadedLevelName != "WorkingScenePL")
            HangarElements.gameObject.SetActive(false);
    }

    #region INIT

    #region HANGAR ELEMENTS

    /// <summary>
    /// Each window is given this GameObject and a method name to call back when accepted.
    /// </summary>
    private void InitWindows()
    {
        m_renameWindow = HangarElements.Find("03_RenameWindow").GetComponent<TextBoxWindow>();
        m_renameWindow.EventReceiver = gameObject;
        m_renameWindow.FunctionName = "OnRenameWindowAccept";

        m_createShipWindow = HangarElements.Find("04_CreateShipWindow").GetComponent<CreateShipWindow>();
        m_createShipWindow.EventReceiver = gameObject;
        m_createShipWindow.FunctionName = "OnCreateNewShipAccept";

        m_disassembleWindow = HangarElements.Find("05_ConfirmDisassemble").GetComponent<MessageBoxWindow>();

    }

    private void InitButtons()
    {
        m_renameButton = ShipManagementHolder.Find("RenameShipButton").GetComponent<UIButton>();
        m_disassembleButton = ShipManagementHolder.Find("DisassembleButton").GetComponent<UIButton>();
    }

    private void InitPartTypeButtons()
    {
        m_partOverviewPanel = PartManagementHolder.Find("PartOverview/Panel").GetComponent<UIPanel>();
        m_closePanelColliders = m_partOverviewPanel.transform.Find("ClosePanelColliders").gameObject;
        // Thirteen part type slots, matching the 13 entries of a ship's Parts array and the arrays
        // sent to the database.
        m_partTypeButtons = new SelectPartType[13];
        m_partTypeOverviewButtons = new SelectPartTypeOverview[m_partTypeButtons.Length];

        SelectPartType[] buttons = PartManagementHolder.Find("PartTypeButtons/Panel").GetComponentsInChildren<SelectPartType>();
        SelectPartTypeOverview[] overviews = m_partOverviewPanel.transform.Find("Elements").GetComponentsInChildren<SelectPartTypeOverview>();

        int id = -1;
        for (int i = 0; i < buttons.Length; ++i)
        {
            // The first two characters of each button name hold a 1-based slot number, so a button
            // named "05..." goes to index 4; buttons and overviews are paired by loop position,
            // but each is placed by its own name.
            id = int.Parse(buttons[i].name.Substring(0, 2)) - 1;
            buttons[i].SetHangar(this, id);

            m_partTypeButtons[id] = buttons[i];
            id = int.Parse(overviews[i].name.Substring(0, 2)) - 1;

            m_partTypeOverviewButtons[id] = overviews[i];
        }
    }

#endregion //HANGAR ELEMENTS

    #region SHIP LIST
    /// <summary>
    /// Called only when the hangar has at least one ship, since CopyOriginalShips reads the first
    /// ship.
    /// </summary>
    private void InitShipList()
    {
        CopyOriginalShips();
        m_shipDDL.SetSelectedIndex(0);
        m_shipListInitialized = true;
    }


    #endregion //SHIP LIST

    public void SetPartTypeButtonPartName(int _partTypeIndex, string _partName)
    {
        m_partTypeOverviewButtons[_partTypeIndex].SetPartName(_partName);
    }

    private void InitPartDisplay()
    {
    }
    #endregion // INIT

    public void SetEquipButton(Equip _button)
    {
        m_equipButton = _button;
    }

    /// <summary>
    /// Toggles the part holder and the ship overview together so both show the same stat mode.
    /// </summary>
    public void ShowAlternateStats()
    {
        m_partHolder.ChangeDisplayedMode();
        m_shipOverview.ChangeDisplayedMode();
    }

    public void ShowRenameShipField()
    {
        // Opens the rename window with the current name filled in; OnRenameWindowAccept gets the
        // result.
        if (m_lastSelectedShipIndex != -1)
        {
            m_renameWindow.Show(m_playerShipsCopy[m_lastSelectedShipIndex].Name);
        }
    }

    public void ShowCreateShipWindow()
    {
        // Opens the window only while the hangar has room; the window calls OnCreateNewShipAccept
        // on accept.
        if(Global.LocalPlayerSystem.NbShipsInHangar < Global.LocalPlayerSystem.MaxShipInHangar)
        {
            m_createShipWindow.Show();
        }
        else
        {
            Debug.Log("Can't add more ship to hangar, there is not more room available");
        }
    }

    public void ShowDisassembleShipWindow()
    {
        // Outside a Photon room any ship can be disassembled; inside one the hangar must keep at
        // least two ships, so with exactly two a message is shown and with fewer nothing happens.
        if(PhotonNetwork.room == null || PhotonNetwork.room != null && Global.LocalPlayerSystem.NbShipsInHangar > 2)
        {
            m_disassembleWindow.Show("Are you sure you want to disassemble " + m_playerShipsCopy[m_lastSelectedShipIndex].Name + "?\nOnce disassembled, the ship cannot been retrieved, but the parts are still bought.");
        }
        else if(PhotonNetwork.room != null && Global.LocalPlayerSystem.NbShipsInHangar == 2)
        {
            Global.MessageBox.Show("You need to leave the room in order to have less than 2 ships.You won't be able to join a game unless you have 2 ships");
        }
    }

    /// <summary>
    /// Runs the hangar as a small state machine keyed on whether HangarElements is active.
    /// </summary>
    private void Update()
    {
        if ( HangarElements.gameObject.activeInHierarchy )
        {
            if ( m_hangarInitialized )
            {
                // One-time work for each activation: shows the preview, loads the catalog on the
                // first activation only, and selects part type 0 without hiding the overview.
                if ( !m_hangarWasActive )
                {
                    m_hangarWasActive = true;
                    m_shipOverview.ShowPreview(true);

                    RefreshWingWeap2Enabled();

                    if ( !m_catalogInitialized )
                    {
                        m_catalogInitialized = true;
                        m_partCatalog = StatsManager.PartCatalog;                        
                    }
                    // Little hack to refresh the buttons isEnabled statut so they are displayed correctly (wrong trigger on Start())
                    if ( m_playerShipsCopy.Length > 0 )
                    {
                        ChangeSelectedPartType(0, false);
                        RefreshPartTypeButtonValidity();
                        // Make sure close colliders are off, to prevent ui mix ups
                        m_closePanelColliders.gameObject.SetActive(false);
                    }
                }
                UpdatePartOverviewDisplay();
            }
            else
            {
                // Waits until the ship overview has finished its own init and a user database ID
                // is known before copying the ships.
                if ( !m_shipListInitialized )
                {
                    if ( m_shipOverview.IsDoneInit && Global.LocalPlayerSystem.UserDatabaseID != -1 )
                    {
                        if ( Global.LocalPlayerSystem.NbShipsInHangar > 0 )
                        {
                            InitShipList();
                        }
                        else
                        {
                            // With no ships the list still counts as initialized, so the hangar
                            // proceeds with its menu disabled.
                            m_shipListInitialized = true;
                            // Cannot work if the player doesn't has any ship ^^
                            EnableMenuElements(false);
                        }
                    }
                }

                // The hangar counts as initialized from the first frame the ship list is,
                // whichever branch above set it.
                m_hangarInitialized = m_shipListInitialized;
            }
        }
        else if ( m_hangarWasActive )
        {
            // On the frame the hangar is hidden the preview is turned off and pending ship edits
            // are handed to CheckShipChanges.
            m_hangarWasActive = false;
            m_shipOverview.ShowPreview(false);
            StartCoroutine("CheckShipChanges");
        }
    }

    /// <summary>
    /// Handles clicks that close the overview and slides its clip range between x = -300 (hidden)
    /// and x = 0 (shown).
    /// </summary>
    private void UpdatePartOverviewDisplay()
    {
        // A left click anywhere except on the toggle or a part type button closes an open
        // overview, once it is no longer forced open.
        if ( m_partOverviewShown && !m_toggleOverview.IsHover && !m_forceOverviewDisplay && Input.GetMouseButtonDown(0) )
        {
            bool isBtnHover = false;
            // Stops as soon as one hovered button is found.
            for ( int i = 0; i < m_partTypeButtons.Length && !isBtnHover; ++i )
            {
                isBtnHover = isBtnHover || m_partTypeButtons[i].IsHover;
            }
            if ( !isBtnHover )
            {
                OnTogglePartOverview();
            }
        }
        // Only x changes; z and w keep the panel's current clip size.
        Vector4 clipRange = Vector4.zero;
        clipRange.z = m_partOverviewPanel.clipRange.z;
        clipRange.w = m_partOverviewPanel.clipRange.w;
        if ( m_partOverviewShown && m_partOverviewPanel.clipRange.x < 0 )
        {
            // With DisplayPartOverviewSpeed 0.5 and a 0.02 s frame, the timer grows by 0.04 per
            // frame, so the slide takes 25 frames; Lerp clamps at 1, so x lands exactly on 0 and
            // the branch stops.
            m_panelDisplayTimer += ( Time.deltaTime / DisplayPartOverviewSpeed );
            clipRange.x = Mathf.Lerp(-300, 0, m_panelDisplayTimer);
            m_partOverviewPanel.clipRange = clipRange;
            if ( m_panelDisplayTimer >= 1 )
            {
                m_panelDisplayTimer = 0;
            }
        }
        else if ( !m_partOverviewShown && m_partOverviewPanel.clipRange.x > -300 )
        {
            clipRange.z = m_partOverviewPanel.clipRange.z;
            clipRange.w = m_partOverviewPanel.clipRange.w;
            // Sliding out uses the same timer and reaches x = -300 after DisplayPartOverviewSpeed
            // seconds.
            m_panelDisplayTimer += ( Time.deltaTime / DisplayPartOverviewSpeed );
            clipRange.x = Mathf.Lerp(0, -300, m_panelDisplayTimer);
            m_partOverviewPanel.clipRange = clipRange;
            // The panel object is deactivated only after it has fully slid out; ShowPartOverview
            // reactivates it.
            if ( clipRange.x <= -300 )
            {
                m_panelDisplayTimer = 0;
                m_partOverviewPanel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Needs the catalog loaded and a part type selected, since both indexes come from the last
    /// selections.
    /// </summary>
    private void RefreshPartListView()
    {
        int[] parts = m_partCatalog[m_lastSelectedSpecieIndex][m_lastSelectedPartTypeIndex];
        m_currentPartList.Clear();

        // A null entry in the catalog gives an empty list view.
        if ( parts != null )
        {
            PartInfo part = null;
            for ( int i = 0; i < parts.Length; ++i )
            {
                // get currently selected part in order to filter it
                part = StatsManager.GetPart(parts[i]);
                // Only if it's not is basePart/Reward
                if ( part.Unlocked && part.Available )
                {
                    m_currentPartList.Add(part);
                }
            }
        }
        // The list view gets an array copy of the filtered list, which also feeds
        // SelectMostRelevantPart.
        m_partListView.SetContent(m_currentPartList.ToArray());
    }

    /// <summary>
    /// Picks the part to show in the holder: the part equipped in the current slot, or else the
    /// first listed part.
    /// </summary>
    private void SelectMostRelevantPart(bool _forceRefresh = false)
    {
        if ( m_currentPartList.Count > 0 )
        {
            // Get part the player used last time OR 0 if none
            int selectedPartID = m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].ID;

            // A stored ID of 0 means the slot is empty, so this sets the equipped flag that
            // FindMostRelevantMark reads next.
            MarkAlreadyEquiped(selectedPartID != 0);

            if ( selectedPartID == 0 )
            {
                // else, take first part of list
                selectedPartID = m_currentPartList[0].PartID;
            }

            // Returns a 0-based mark index, while ship slots store marks 1-based.
            int bestMarkForPart = FindMostRelevantMark(selectedPartID);


            // If player changed tabs, refresh and notifiy overview
            if ( _forceRefresh || m_partHolder.PartID != selectedPartID || m_partHolder.CurrentDisplayedMark != bestMarkForPart )
            {
                // Refreshes the holder, the overview and the list only when the part or mark
                // differs, or when a refresh is forced after a ship change.
                m_lastSelectedMarkIndex = bestMarkForPart;
                // Refresh part holder and ship overview
                m_partHolder.Init(selectedPartID, bestMarkForPart);
                m_shipOverview.ChangePart(m_lastSelectedPartTypeIndex, StatsManager.GetPart(selectedPartID), bestMarkForPart);
                m_partListView.ChangeMostRelevantPart(selectedPartID, bestMarkForPart, m_isSelectedPartEquiped);
            }
        }
        // if no part selected and part holder is not empty, empty it
        else if ( m_partHolder.PartID != 0 )
        {
            // With no listed parts the holder is cleared, unless it is already empty.
            m_partHolder.Reset();
        }
    }

    /// <summary>
    /// Returns 0 for part ID 0, the stored mark minus one for an equipped part, or else the first
    /// bought mark of the first listed part; BoughtMarks {false, true, true} gives 1, and none
    /// bought gives 0.
    /// </summary>
    private int FindMostRelevantMark(int _partID)
    {
        int relevantMark = 0;
        if ( _partID != 0 )
        {
            if ( m_isSelectedPartEquiped )
            {
                relevantMark = m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].Mark - 1;
            }
            else
            {
                // select the first mark bought
                PartInfo part = m_currentPartList[0];
                if( part.Available)
                {
                    for ( int i = 0; i < part.BoughtMarks.Length; ++i )
                    {
                        if ( part.BoughtMarks[i] )
                        {
                            relevantMark = i;
                            // Setting i to the length ends the loop at the first bought mark.
                            i = part.BoughtMarks.Length;
                        }
                    }
                }

            }
        }
        return relevantMark;
    }

    /// <summary>
    /// Enables part type button 12 only when slot 2 holds a part whose stats at its stored mark
    /// have a value above 1 in column 19; otherwise slot 12 is emptied on the copy.
    /// </summary>
    private void UpdateEnableWingWeapon2Button(int _wingID)
    {
        m_showWingWeapon2 = false;
        PartInfo part = null;
        if ( _wingID != 0 )
        {
            part = StatsManager.GetPart(_wingID);
        }

        if ( part != null )
        {
            // The stored mark is 1-based, so 1 is subtracted to index PartStatsYin.
            int markIndex = m_playerShipsCopy[m_lastSelectedShipIndex].Parts[2].Mark - 1;
            if ( part.PartStatsYin[markIndex][19] > 1 )
            {
                m_showWingWeapon2 = true;
            }
        }

        m_partTypeButtons[12].isEnabled = m_showWingWeapon2;
        if ( !m_showWingWeapon2 )
        {
            // Only the ID is cleared here; the mark stays as it was.
            m_playerShipsCopy[m_lastSelectedShipIndex].Parts[12].ID = 0;
        }
    }

    /// <summary>
    /// Re-evaluates button 12 from the selected ship's slot 2 part; does nothing when there are no
    /// ships.
    /// </summary>
    private void RefreshWingWeap2Enabled()
    {
        if(m_playerShipsCopy.Length > 0)
        {
            ShipInfo ship = m_playerShipsCopy[m_lastSelectedShipIndex];
            UpdateEnableWingWeapon2Button(ship.Parts[2].ID);
        }
    }

    /// <summary>
    /// Reloads everything that depends on the ship chosen in the dropdown.
    /// </summary>
    private void RefreshSelectedShip()
    {
        m_lastSelectedShipIndex = m_shipDDL.GetSelectedIndex();
        m_lastSelectedSpecieIndex = m_playerShipsCopy[m_lastSelectedShipIndex].SpecieID;
        // Only species index 1 may switch stat modes; for others, any view left in mode 1 is
        // toggled back.
        bool canChangeStat = m_lastSelectedSpecieIndex == 1;
        m_alternateStatsButton.isEnabled = canChangeStat;
        if(!canChangeStat)
        {
            if (m_partHolder.CurrentDisplayedMode == 1)
                m_partHolder.ChangeDisplayedMode();
            if (m_shipOverview.CurrentDisplayedMode == 1)
                m_shipOverview.ChangeDisplayedMode();
        }
        // The overview is rebuilt from the copy before the part list, since the list depends on
        // the ship's species.
        m_shipOverview.Init(m_playerShipsCopy[m_lastSelectedShipIndex], true);
        if ( m_lastSelectedPartTypeIndex != -1 )
            RefreshPartListView();
        RefreshWingWeap2Enabled();

        // If button 12 is now disabled but was the selected tab, selection moves to part type 11.
        if(!m_showWingWeapon2 && m_lastSelectedPartTypeIndex == 12)
        {
            ChangeSelectedPartType(11, true);
        }

        SelectMostRelevantPart(true);
        RefreshPartTypeButtonValidity();
    }

    /// <summary>
    /// Marks every slot whose copy holds ID 0 as invalid on its button.
    /// </summary>
    private void RefreshPartTypeButtonValidity()
    {
        for(int i = 0; i < 13; ++i)
        {
            m_partTypeButtons[i].SetInvalidState(m_playerShipsCopy[m_lastSelectedShipIndex].Parts[i].ID == 0);
        }
    }

    /// <summary>
    /// Passing false also clears the holder, overview, list and equip button, leaving a blank
    /// hangar for a player with no ships.
    /// </summary>
    private void EnableMenuElements(bool _enabled)
    {
        // no matter what, always disable close panel colliders
        m_closePanelColliders.gameObject.SetActive(false);
        m_renameButton.isEnabled = _enabled;
        m_disassembleButton.isEnabled = _enabled;
        for ( int i = 0; i < m_partTypeButtons.Length; ++i )
        {
            // This should reset all button and prevent any issue
            if ( i == m_lastSelectedPartTypeIndex )
            {
                m_partTypeButtons[i].PressVisual(false);
            }
            m_partTypeButtons[i].isEnabled = _enabled;
        }
        // Re-enabling does not restore content; callers follow with RefreshSelectedShip.
        if(!_enabled)
        {
            m_partOverviewShown = false;
            m_partHolder.Reset();
            m_shipOverview.Init(new ShipInfo(), true);
            m_partListView.Clear();
            m_equipButton.isEnabled = false;
            m_equipButton.Text = string.Empty;
        }
    }

    private void OnPartTypeChanged(string _selection)
    {

    }

    /// <summary>
    /// Only refreshes when the new label differs from the label of the last selected ship.
    /// </summary>
    private void OnSelectedShipChanged(string _selection)
    {
        if (m_shipDDL.items[m_lastSelectedShipIndex] != _selection)
        {
            RefreshSelectedShip();
        }

        //disable disassemble only for default ships
        m_disassembleButton.isEnabled = m_lastSelectedShipIndex > 3;
    }

    /// <summary>
    /// Marks the ship changed so CheckShipChanges writes the new name, and rebuilds its dropdown
    /// label with the species colour prefix.
    /// </summary>
    private void OnRenameWindowAccept(string _newName)
    {
        if (_newName != m_playerShipsCopy[m_lastSelectedShipIndex].Name)
        {
            m_playerShipsCopy[m_lastSelectedShipIndex].Name = _newName;
            m_shipsHaveChanged[m_lastSelectedShipIndex] = true;
            m_shipDDL.items[m_lastSelectedShipIndex] = "[" + SpecieColor[m_playerShipsCopy[m_lastSelectedShipIndex].SpecieID].ToHex()+ "]" + _newName;
            m_shipDDL.selection = m_shipDDL.items[m_lastSelectedShipIndex];
        }
    }

    /// <summary>
    /// Changes local state only when the database delete succeeds.
    /// </summary>
    private void OnDisassembleShipConfirm()
    {
        Debug.Log("Disassemble Ship " + m_playerShipsCopy[m_lastSelectedShipIndex].Name);
        int shipIDInDatabase = m_playerShipsCopy[m_lastSelectedShipIndex].ShipID;


        if (DatabaseManager.DeletePlayerShip(shipIDInDatabase))
        {
            // Flags the player system's parts as changed, as CheckShipChanges does after an
            // update.
            Global.LocalPlayerSystem.IsPartsHaveChanged = true;
            Global.LocalPlayerSystem.RemoveShipAt(m_lastSelectedShipIndex);
            m_playerShipsCopy[m_lastSelectedShipIndex] = null;
            int shipsAvailable = Global.LocalPlayerSystem.NbShipsInHangar;
            // Relies on NbShipsInHangar already being one less than the copy's length after
            // RemoveShipAt.
            ShipInfo[] newShipArray = new ShipInfo[shipsAvailable];
            bool[] newShipChangeArray = new bool[shipsAvailable];
            int index = 0;
            // Compacts both arrays, skipping the removed index: removing index 2 of 5 ships keeps
            // old 0, 1, 3 and 4 as new 0 to 3.
            for(int i = 0; i < m_playerShipsCopy.Length; ++i)
            {
                if(i != m_lastSelectedShipIndex)
                {
                    newShipArray[index] = m_playerShipsCopy[i];
                    newShipChangeArray[index] = m_shipsHaveChanged[i];
                    index++;
                }
            }
            m_playerShipsCopy = newShipArray;
            m_shipsHaveChanged = newShipChangeArray;

            m_shipDDL.items.RemoveAt(m_lastSelectedShipIndex);
            if(shipsAvailable > 0)
            {
                // Selection moves to the previous ship, or stays at 0 when the first ship was
                // removed.
                m_lastSelectedShipIndex -= m_lastSelectedShipIndex == 0 ? 0 : 1;
                m_shipDDL.SetSelectedIndex(m_lastSelectedShipIndex);
                RefreshSelectedShip();
            }
            else
            {
                // With no ships left, a placeholder item keeps the dropdown non-empty while the
                // menu is disabled.
                m_shipDDL.items.Add("Ship");
                m_shipDDL.SetSelectedIndex(0);
                EnableMenuElements(false);
                m_lastSelectedPartTypeIndex = -1;
            }
        }

    }

    /// <summary>
    /// Rebuilds the dropdown and the editable copies from PlayerShipsHangar, copying fields one by
    /// one so that edits don't touch the originals until CheckShipChanges.
    /// </summary>
    private void CopyOriginalShips()
    {
        m_shipDDL.items.Clear();
        PlayerSystem system = Global.LocalPlayerSystem;

        ShipInfo[] ships = system.PlayerShipsHangar.ToArray();
        // Reads ships[0], so it needs at least one ship; InitShipList only runs in that case.
        m_lastSelectedSpecieIndex = ships[0] != null ? ships[0].SpecieID : 0;

        m_alternateStatsButton.isEnabled = m_lastSelectedSpecieIndex == 1;

        // Arrays are resized only when the count differs, so existing copy objects are reused and
        // refilled.
        if (ships.Length != m_shipsHaveChanged.Length)
        {
            System.Array.Resize(ref m_shipsHaveChanged, ships.Length);
            System.Array.Resize(ref m_playerShipsCopy, ships.Length);
        }



        for (int i = 0; i < ships.Length; ++i)
        {
            m_shipsHaveChanged[i] = false;
            // Entries nulled by ResetPlayerShips or new slots from the resize get a fresh
            // ShipInfo.
            if (m_playerShipsCopy[i] == null)
            {
                m_playerShipsCopy[i] = new ShipInfo();
            }
            m_playerShipsCopy[i].SetShipID(ships[i].ShipID);
            m_playerShipsCopy[i].Name = ships[i].Name;
            m_playerShipsCopy[i].SynchedWithDB = ships[i].SynchedWithDB;
            m_shipDDL.items.Add("[" + SpecieColor[ships[i].SpecieID].ToHex() + "]" + ships[i].Name);
            m_playerShipsCopy[i].SpecieID = ships[i].SpecieID;
            for (int j = 0; j < ships[i].Parts.Length; ++j)
            {
                // Copies by index, so each copy's Parts must be at least as long as the
                // original's.
                m_playerShipsCopy[i].Parts[j].ID = ships[i].Parts[j].ID;
                m_playerShipsCopy[i].Parts[j].Mark = ships[i].Parts[j].Mark;
            }
        }
    }

    /// <summary>
    /// Keeps the equipped flag and the equip button in step.
    /// </summary>
    private void MarkAlreadyEquiped(bool _equiped)
    {
        m_isSelectedPartEquiped = _equiped;
        m_equipButton.SetEquip(_equiped);
    }

    /// <summary>
    /// Check every modified ship and send the changes to database only if needed
    /// </summary>
    private void CheckShipChanges()
    {
        // One entry per part slot; -1 in partIDs marks a slot left unchanged.
        int[] partIDs = new int[13];
        int[] partMark = new int[13];
        // Build / get corresponding ship original

        ShipInfo[] original = Global.LocalPlayerSystem.PlayerShipsHangar.ToArray();
        // Edit original ship for modified ones
        bool modified = false;
        int shipID = -1;
        bool synched = false;
        string message = string.Empty;
        // Builds one database message for every flagged ship that differs from its original.
        for (int i = 0; i < m_shipsHaveChanged.Length; ++i)
        {
            modified = false;
            // Build modified ship array if modified on Hangar
            if (m_shipsHaveChanged[i])
            {
                for (int j = 0; j < m_playerShipsCopy[i].Parts.Length; ++j)
                {
                    shipID = m_playerShipsCopy[i].ShipID;
                    synched = m_playerShipsCopy[i].SynchedWithDB;                    
                    // Initialize to unchanged
                    partIDs[j] = -1;
                    // If at least one of the part ID or mark have changed, we edit the whole ship in database or if player just changed ship name
                    if (!synched || m_playerShipsCopy[i].Parts[j].ID != original[i].Parts[j].ID ||
                        m_playerShipsCopy[i].Parts[j].Mark != original[i].Parts[j].Mark || m_playerShipsCopy[i].Name != original[i].Name)
                    {
                        // A slot is written when the ship isn't synched, its name changed, or its
                        // part ID or mark differ; the original is updated in place at the same
                        // time.
                        partIDs[j] = original[i].Parts[j].ID = m_playerShipsCopy[i].Parts[j].ID;
                        partMark[j] = original[i].Parts[j].Mark = m_playerShipsCopy[i].Parts[j].Mark;
                        original[i].SpecieID = m_playerShipsCopy[i].SpecieID;
                        original[i].Name = m_playerShipsCopy[i].Name;                        
                        modified = true;
                    }
                }
                // Once sent, the copy counts as synched, so a later pass without edits writes
                // nothing.
                if (modified)
                {
                    m_playerShipsCopy[i].SynchedWithDB = true;
                    Global.LocalPlayerSystem.IsPartsHaveChanged = true;
                    // The first entry is prefixed with the user database ID, so two ships give
                    // "userID|ship1|ship2"; the species is sent as SpecieID + 1.
                    message += ((message != string.Empty ? "|" : Global.LocalPlayerSystem.UserDatabaseID.ToString() + "|")
                        + ConvertShipToString(shipID, partIDs, partMark, m_playerShipsCopy[i].Name, m_playerShipsCopy[i].SpecieID + 1));
                }
            }
        }


        // No database call is made when no ship needs an update.
        if (message != string.Empty)
        {
            DatabaseManager.UpdatePlayerShips(message);
        }
    }

    /// <summary>
    /// Empties slots 0, 1, 2, 8, 10, 11 and 12 with the default mark 1, leaving the other slots as
    /// they are.
    /// </summary>
    private void SetDefaultSpeciePart()
    {
        // Set species specific parts to default (not equiped)
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[0].ID = 0;
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[0].Mark = 1;

        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[1].ID = 0;
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[1].Mark = 1;

        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[2].ID = 0;
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[2].Mark = 1;

        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[8].ID = 0;
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[8].Mark = 1;

        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[10].ID = 0;
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[10].Mark = 1;

        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[11].ID = 0;
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[11].Mark = 1;

        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[12].ID = 0;
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[12].Mark = 1;
    }

    /// <summary>
    /// Forgets all loaded ships and clears the init flags so that Update reloads them on the next
    /// activation.
    /// </summary>
    public void ResetPlayerShips()
    {
        m_shipDDL.items.Clear();
        m_currentPartList.Clear();
        for(int i = 0; i < m_playerShipsCopy.Length; ++i)
        {
            // Entries are nulled but the array keeps its length; CopyOriginalShips refills them.
            m_playerShipsCopy[i] = null;
        }

        m_shipListInitialized = false;
        m_catalogInitialized = false;
        m_hangarInitialized = false;

        m_lastSelectedPartTypeIndex = -1;
    }

    /// <summary>
    /// Serialises a ship as "shipID:name:species:IDs:marks", with each list joined by ';'.
    /// </summary>
    private string ConvertShipToString(int _shipID, int[] _partsID, int[] _partsMark, string _shipName, int _specieID)
    {
        string shipToString = string.Empty;
        string partsIDString = string.Empty;
        string partMarkString = string.Empty;

        for (int i = 0; i < _partsID.Length; ++i)
        {
            partsIDString += _partsID[i].ToString();
            partMarkString += _partsMark[i].ToString();
            if (i < _partsID.Length - 1)
            {
                partsIDString += ";";
                partMarkString += ";";
            }
        }

        // For example ship 4 named "Alpha", species 2, IDs {5, 0} and marks {1, 1} give
        // "4:Alpha:2:5;0:1;1".
        shipToString = _shipID.ToString() + ":" + _shipName + ":" + _specieID.ToString() + ":" + partsIDString + ":" + partMarkString;

        return shipToString;
    }

    /// <summary>
    /// Called on each part button press
    /// </summary>
    /// <param name="_partInfo"> The part to show</param>
    /// <param name="_mark"> The mark to show. MINIMUM 1 !</param>
    public void ChangeSelectedPart(PartInfo _partInfo, int _mark)
    {
        // Does nothing when the holder already shows this part at this mark; _mark is 1-based, the
        // holder's mark 0-based.
        if (_partInfo.PartID != m_partHolder.PartID || _mark - 1 != m_partHolder.CurrentDisplayedMark)
        {
            m_lastSelectedMarkIndex = _mark - 1;
            m_partHolder.Init(_partInfo.PartID, _partInfo, m_lastSelectedMarkIndex);
            // mark is correctly set
            bool markEquiped = _mark == m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].Mark;
            // set if accurate part with accurate mark is already equiped after triggering post equip updates so we don't trigger any wrong info
            m_isSelectedPartEquiped = _partInfo.PartID == m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].ID;

            // Equipped only when both the ID and the mark match the slot; a matching part at
            // another mark counts as not equipped if that mark is bought.
            if (m_isSelectedPartEquiped && markEquiped)
            {
                MarkAlreadyEquiped(true);
            }
            else if (m_partHolder.Info.BoughtMarks[_mark - 1])
            {
                // For an unbought mark neither branch runs, so the equip button keeps its previous
                // state.
                MarkAlreadyEquiped(false);
            }

            // The ship overview previews the part at the chosen mark.
            m_shipOverview.ChangePart(m_lastSelectedPartTypeIndex, _partInfo, _mark - 1);
        }
    }

    /// <summary>
    /// Switches the part type tab; called with _hideOverview false from Update and ship creation so
    /// the overview stays open.
    /// </summary>
    public void ChangeSelectedPartType(int _partTypeIndex, bool _hideOverview = true)
    {
        // Button visuals, list and focus change only on a real change of tab, but the part
        // selection below always runs.
        if (m_lastSelectedPartTypeIndex != _partTypeIndex)
        {
            if ( m_lastSelectedPartTypeIndex != -1 )
            {
                m_partTypeButtons[m_lastSelectedPartTypeIndex].PressVisual(false);
            }
            // prepare info before showing it
            if (m_shipListInitialized)
                m_shipOverview.Init(m_playerShipsCopy[m_lastSelectedShipIndex], true);
            m_lastSelectedPartTypeIndex = _partTypeIndex;
            if ( m_lastSelectedPartTypeIndex != -1 )
            {
                m_partTypeButtons[m_lastSelectedPartTypeIndex].PressVisual(true);
            }
            RefreshPartListView();
            m_shipOverview.ChangeFocusedPartType(m_lastSelectedPartTypeIndex);
        }
        // Choosing a tab while the overview is open closes it so the part list shows.
        if (m_partOverviewShown && _hideOverview)
        {
            ShowPartListDisplay();
        }
        // Not forced, so the holder only reloads when the part or mark differs.
        SelectMostRelevantPart();
    }

    /// <summary>
    /// The close colliders catch clicks around the panel and the equip button is disabled while the
    /// overview is open.
    /// </summary>
    public void ShowPartOverview()
    {
        if ( !m_partOverviewShown )
        {
            m_closePanelColliders.gameObject.SetActive(true);
            m_equipButton.isEnabled = false;
            m_partOverviewShown = true;
            m_partOverviewPanel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the forced display and only flips flags; UpdatePartOverviewDisplay performs the
    /// slide-out.
    /// </summary>
    public void ShowPartListDisplay()
    {
        m_forceOverviewDisplay = false;
        m_equipButton.isEnabled = true;
        m_partOverviewShown = false;
    }

    /// <summary>
    /// Occurs when player presses a button to equip a part
    /// </summary>
    public void EquipPart()
    {
        // Writes the holder's part and mark into the selected slot of the copy and flags the ship
        // for CheckShipChanges.
        m_shipsHaveChanged[m_lastSelectedShipIndex] = true;
        int partID = m_partHolder.PartID;
        // The holder's mark is 0-based, so one is added before it is stored in the slot.
        int markIndex = m_partHolder.CurrentDisplayedMark;
        // Set equiped part for saving on database
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].ID = partID;
        // Just a reminder, specie index need mark + 1 when storing data
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].Mark = markIndex + 1;

        // A new part in slot 2 may enable or disable slot 12.
        if(m_lastSelectedPartTypeIndex == 2)
        {            
            UpdateEnableWingWeapon2Button(partID);
        }

        m_partTypeOverviewButtons[m_lastSelectedPartTypeIndex].SetPartName(m_partHolder.Info.PartName);
        m_partTypeButtons[m_lastSelectedPartTypeIndex].SetInvalidState(false);
        // Updates the button labels, the list and the overview so they all show the new equipment.
        MarkAlreadyEquiped(true);
        m_partListView.ChangeEquipedPart();
        m_shipOverview.Init(m_playerShipsCopy[m_lastSelectedShipIndex], true); 
    }

    /// <summary>
    /// Empties the selected slot with ID 0 and mark 1, the same empty values used by
    /// SetDefaultSpeciePart.
    /// </summary>
    public void UnequipPart()
    {
        m_shipsHaveChanged[m_lastSelectedShipIndex] = true;
        // Reset part
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].ID = 0;
        // Default Mark is 1
        m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex].Mark = 1;

        MarkAlreadyEquiped(false);

        // Emptying slot 2 also empties slot 12 and disables its button.
        if ( m_lastSelectedPartTypeIndex == 2 )
        {
            if ( m_playerShipsCopy[m_lastSelectedShipIndex].Parts[12].ID != 0 )
            {
                m_playerShipsCopy[m_lastSelectedShipIndex].Parts[12].ID = 0;
                m_playerShipsCopy[m_lastSelectedShipIndex].Parts[12].Mark = 1;
                m_partTypeButtons[12].isEnabled = false;
            }
        }

        m_partListView.UnequipedCurrentPart();
        m_partTypeOverviewButtons[m_lastSelectedPartTypeIndex].SetPartName(string.Empty);
        m_partTypeButtons[m_lastSelectedPartTypeIndex].SetInvalidState(true);
        m_shipOverview.Init(m_playerShipsCopy[m_lastSelectedShipIndex], true);
    }

    /// <summary>
    /// Goes through the equip button so a double-click follows the same path as a click.
    /// </summary>
    public void DoubleClickedMark()
    {
        m_equipButton.Press();
    }

    #region GET
    /// <summary>
    /// Returns -1 instead of 0 when the holder is empty.
    /// </summary>
    public int SelectedPartID
    {
        get { return m_partHolder.PartID != 0 ? m_partHolder.PartID : -1; }
    }

    public int SelectedPartTypeIndex
    {
        get { return m_lastSelectedPartTypeIndex; }
    }

    public int LastSelectedMarkIndex
    {
        get { return m_lastSelectedMarkIndex; }
    }

    /// <summary>
    /// Returns the selected ship's slot for the current part type; needs a selected part type.
    /// </summary>
    public ShipInfo.PartID_Mark GetCurrentEquipedPart()
    {
        return m_playerShipsCopy[m_lastSelectedShipIndex].Parts[m_lastSelectedPartTypeIndex];
    }

    public bool IsPartOverviewShow
    {
        get { return m_partOverviewShown; }
    }

    public int CurrentDisplayedMode
    {
        get { return m_partHolder.CurrentDisplayedMode; }
    }
    #endregion

    /// <summary>
    /// Closes the other detail panel so the ship overview and part holder never show details at
    /// once.
    /// </summary>
    public void PanelIsOpening(PanelType _panelType)
    {
        if ( _panelType == PanelType.ShipOverview && m_partHolder.IsPanelOpen )
        {
            m_partHolder.CloseDetailPanel();
        }
        else if ( _panelType == PanelType.PartInfo && m_shipOverview.IsPanelOpen )
        {
            m_shipOverview.CloseDetailPanel();
        }
    }

    /// <summary>
    /// Creates a ship in the database first and changes local state only on success.
    /// </summary>
    public void OnCreateNewShipAccept(int _specieIndex, string _shipName)
    {
        Debug.Log("New ship " + (Part.SpeciesID)(_specieIndex) + " : " + _shipName + " created");

        ShipInfo ship = new ShipInfo();

        // The new ID is the last copy's ID plus one, so a last ID of 7 gives 8, or 1 with no
        // ships.
        int shipID = 0;
        if(m_playerShipsCopy.Length > 0)
            shipID = m_playerShipsCopy[m_playerShipsCopy.Length - 1].ShipID + 1;
        else
            shipID = 1;

        // All 13 parts start at ID 0 and mark 0, and the species is stored plus one.
        if (DatabaseManager.AddPlayerShip(shipID, new int[13], new int[13], _shipName, _specieIndex + 1))
        {
            int nbShips = m_playerShipsCopy.Length + 1;
            ship.SetShipID(shipID);
            ship.SpecieID = _specieIndex;
            ship.Name = _shipName;
            ship.SynchedWithDB = false;
            // With existing ships the label is appended; for the first ship it replaces item 0 and
            // the menu is re-enabled.
            if (nbShips > 1)
            {
                m_shipDDL.items.Add("[" + SpecieColor[_specieIndex].ToHex() + "]" + _shipName);
            }
            else // Hard_Fix_Load_Default_Ships + new ship
            {
                EnableMenuElements(true);
                m_shipDDL.items[0] = "[" + SpecieColor[_specieIndex].ToHex() + "]" + _shipName;
            }

            // Grows both parallel arrays; the new ship is flagged changed and unsynched so
            // CheckShipChanges writes it.
            System.Array.Resize<ShipInfo>(ref m_playerShipsCopy, nbShips);
            System.Array.Resize<bool>(ref m_shipsHaveChanged, nbShips);
            m_shipsHaveChanged[nbShips - 1] = true;
            m_playerShipsCopy[nbShips - 1] = ship;
            Global.LocalPlayerSystem.PlayerShipsHangar.Add(ship);
            m_lastSelectedShipIndex = nbShips - 1;
            m_shipDDL.SetSelectedIndex(nbShips - 1);
            // Selects part type 0 first so RefreshSelectedShip has a tab to fill.
            ChangeSelectedPartType(0, false);
            RefreshSelectedShip();
            // Show part list
            ShowPartOverview();
            // Opens the overview for the new ship but turns the close colliders back off.
            m_closePanelColliders.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches between the part overview and the part list; also used for click-outside closing.
    /// </summary>
    public void OnTogglePartOverview()
    {
        if ( !m_partOverviewShown )
        {
            ShowPartOverview();
        }
        else
        {
            ShowPartListDisplay();
        }
    }
}
