/*
 * Exchanges ship-sharing requests between docked players over Photon RPCs. A sender targets the
 * owner of a docking slot, and the receiver queues the request and fades in a panel showing the
 * requester's name. Right Shift accepts and Right Control denies the front request, and the answer
 * goes back by RPC while both sides update their DockMenu slot states. Setup waits for
 * Global.GameStarted and a DockMenu, then builds one SharingRequest per slot 1 to 3. Update drives
 * repositioning and fading while m_updateDisplay is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShareShipManager : Photon.MonoBehaviour
{
    private UIPanel m_sharingDisplay;
    private UILabel m_playerName;
    private DockMenu m_dockMenu;

    private bool m_updateDisplay;
    /// <summary>
    /// The panel's target visibility. Receiving a request sets it, and answering one clears it.
    /// </summary>
    private bool m_showRequest;
    /// <summary>
    /// Last seen ShowDocking value; a change triggers a reposition.
    /// </summary>
    private bool m_inDock = true;
    /// <summary>
    /// Indexed by (int)Global.CurrentScreenRatio, so that cast must stay within 0..2.
    /// </summary>
    public Vector3[] m_requestInDockPos = new Vector3[] { new Vector3(115, -105, 0), Vector3.one, Vector3.one };
    public Vector3[] m_requestOutDockPos = new Vector3[] { new Vector3(-600, -25, 0), Vector3.one, Vector3.one };

    /// <summary>
    /// Seconds for a full fade, e.g. 0.5 means alpha goes from 0 to 1 in half a second.
    /// </summary>
    public float DisplaySharingTimeSpeed = 0.5f; 
    private float m_displaySharingTimer = 0f;

    private bool m_shareInitialized;
    /// <summary>
    /// Slot n is stored at index n-1, which the request RPC relies on when it indexes with slot
    /// minus one.
    /// </summary>
    private SharingRequest[] m_sharingRequests = new SharingRequest[3];
    /// <summary>
    /// First-in, first-out queue of unanswered requests; entry 0 is the one shown and answered.
    /// </summary>
    private List<SharingRequest> m_displayedRequest = new List<SharingRequest>();

    //Class of variable that hold ther player that has send a sharing request and the slot it is.
    [System.Serializable]
    public class SharingRequest
    {
        public int DockingSlot;
        public PhotonPlayer Player;

        public SharingRequest(int _dockingSlot, PhotonPlayer _player)
        {
            DockingSlot = _dockingSlot;
            Player = _player;
        }
    }

    void Start()
    {
        m_sharingDisplay = transform.Find("SharingDisplay").GetComponent<UIPanel>();
        m_sharingDisplay.alpha = 0;
        m_playerName = m_sharingDisplay.transform.Find("PlayerName").GetComponent<UILabel>();

        m_sharingDisplay.gameObject.SetActive(false);
    }

    //Need to wait until the dockingMenu is initialized before declaring the sharing request. Might be afterStart
    private void InitDockMenu()
    {
        m_dockMenu = Global.HudCamera.DockMenuObj;
    }

    private void InitSharingRequests()
    {
        if (!m_dockMenu)
            InitDockMenu();

        if (m_dockMenu)
        {
            for (int i = 0; i < m_sharingRequests.Length; i++)
            {
                // Each slot's owner is read once here, and the requester name shown later comes
                // from this stored Player.
                m_sharingRequests[i] = new SharingRequest(i + 1, m_dockMenu.DockManager.GetOwnerFromDockingSlot(i + 1));
            }

            // Stays false when no DockMenu exists yet, so Update retries each frame after the game
            // starts.
            m_shareInitialized = true;
        }
    }

    void Update()
    {
        if (m_shareInitialized)
        {
            if (m_inDock != m_dockMenu.DockManager.ShowDocking)
            {
                m_inDock = m_dockMenu.DockManager.ShowDocking;
                m_updateDisplay = true;
            }

            UpdateKeyInput();

            if (m_updateDisplay)
            {
                UpdateRequestDisplay();
            }
        }
        else
        {
            if (Global.GameStarted)
                InitSharingRequests();
        }
    }

    //Action to do when a request is to be shown.
    private void UpdateRequestDisplay()
    {
        if (m_displayedRequest.Count > 0)
        {
            if (m_playerName.text != m_displayedRequest[0].Player.name)
                m_playerName.text = m_displayedRequest[0].Player.name;
        }

        m_sharingDisplay.transform.localPosition = (m_inDock ? m_requestInDockPos[(int)Global.CurrentScreenRatio] : m_requestOutDockPos[(int)Global.CurrentScreenRatio]);

        // Fades only while alpha has not reached the target for m_showRequest.
        if (m_showRequest && m_sharingDisplay.alpha < 1 || !m_showRequest && m_sharingDisplay.alpha > 0)
        {
            // E.g. deltaTime 0.02 at speed 0.5 adds 0.04 per frame, so a full fade takes 25
            // frames; the clamp keeps the timer within 0..1.
            m_displaySharingTimer += (m_showRequest ? Time.deltaTime : -Time.deltaTime) / DisplaySharingTimeSpeed;
            m_displaySharingTimer = Mathf.Clamp(m_displaySharingTimer,0,1);
            m_sharingDisplay.alpha = m_displaySharingTimer;
        }

        // Updating continues until alpha sits exactly at its target of 1 or 0.
        m_updateDisplay = (m_showRequest && m_sharingDisplay.alpha == 1) || (!m_showRequest && m_sharingDisplay.alpha == 0) ? false : true;
        if (!m_updateDisplay)
        {
            // Once settled, a non-empty queue fades the panel in again with the next name. For
            // example, after an accept fades out, a second queued request then appears; an empty
            // queue hides the panel.
            m_showRequest = (m_updateDisplay = m_displayedRequest.Count > 0);
            if (!m_showRequest)
                m_sharingDisplay.gameObject.SetActive(false);
        }
    }

    private void UpdateKeyInput()
    {
        if (m_displayedRequest.Count > 0)
        {
            // Because of the else-if, pressing both keys in one frame accepts.
            if (Input.GetKeyDown(KeyCode.RightShift))
            {
                AcceptCurrentShownSharingRequest();                
            }
            else if (Input.GetKeyDown(KeyCode.RightControl))
            {
                DenyCurrentShownSharingRequest();
            }
        }
    }

    private void AcceptCurrentShownSharingRequest()
    {
        SendRequestAccepted(m_displayedRequest[0].DockingSlot,m_displayedRequest[0].Player);
    }

    private void DenyCurrentShownSharingRequest()
    {
        SendRequestDenied(m_displayedRequest[0].DockingSlot, m_displayedRequest[0].Player);        
    }


    //Called when a player's state switch to Ask from a RequestIn state.
    public void SendSharingRequest(int _dockingSlot)
    {
        PhotonPlayer _localPlayer = PhotonNetwork.player;
        PhotonPlayer _target = m_dockMenu.DockManager.GetOwnerFromDockingSlot(_dockingSlot);
        // Only the slot owner receives the RPC, carrying the local player so the receiver can find
        // the sender's slot.
        photonView.RPC("SendSharingRequestRPC", _target, _localPlayer);
        m_dockMenu.SetSlotState(_dockingSlot,DockPlayerSlot.SharingState.PENDING_SENT);
        Debug.Log("Asked " + _target.name + " to share.");
    }

    public void SendRequestAccepted(int _dockingSlot, PhotonPlayer _target)
    {
        PhotonPlayer _localPlayer = PhotonNetwork.player;
        photonView.RPC("SendRequestAcceptedRPC", _target, _localPlayer);              
        m_dockMenu.SetSlotState(_dockingSlot, DockPlayerSlot.SharingState.ACCEPTED);
        // The front entry is removed before fading out, so the name label switches to the next
        // request during the update.
        m_displayedRequest.RemoveAt(0);
        m_updateDisplay = true;
        m_showRequest = false;
        Debug.Log("Accepted " + _target.name + "'s request");
    }

    public void SendRequestDenied(int _dockingSlot, PhotonPlayer _target)
    {
        PhotonPlayer _localPlayer = PhotonNetwork.player;
        photonView.RPC("SendRequestDeniedRPC", _target, _localPlayer);
        // Denial returns the slot to ASK on this side, and the RPC does the same on the sender's
        // side.
        m_dockMenu.SetSlotState(_dockingSlot, DockPlayerSlot.SharingState.ASK);
        m_displayedRequest.RemoveAt(0);
        m_updateDisplay = true;
        m_showRequest = false;
        Debug.Log("Denied " + _target.name + "'s request");
    }


    [RPC]
    void SendSharingRequestRPC(PhotonPlayer _player)
    {
        Debug.Log("Received request to ships share from " + _player.name);
        int _slot = m_dockMenu.DockManager.GetDockingSlotFromPhotonPlayer(_player);
        // -1 means the sender holds no docking slot here, and the request is ignored.
        if (_slot != -1)
        {
            m_sharingDisplay.gameObject.SetActive(true);
            Global.HudCamera.Hud.Alert(_player.name + " wants to share with you.", true);
            m_dockMenu.SetSlotState(_slot, DockPlayerSlot.SharingState.PENDING_ACCEPT);
            // The same stored request is queued again if one player asks twice.
            m_displayedRequest.Add(m_sharingRequests[(_slot - 1)]);
            m_showRequest = true;
            m_updateDisplay = true;
        }

        
    }

    [RPC]
    public void SendRequestAcceptedRPC(PhotonPlayer _player)
    {
        Debug.Log(_player.name + "accepted the request");
        int _slot = m_dockMenu.DockManager.GetDockingSlotFromPhotonPlayer(_player);
        if (_slot != -1)
        {
            Global.HudCamera.Hud.Alert(_player.name + " accepted to share with you.", true);
            m_dockMenu.SetSlotState(_slot, DockPlayerSlot.SharingState.ACCEPTED);
        }      
    }

    [RPC]
    public void SendRequestDeniedRPC(PhotonPlayer _player)
    {
        Debug.Log(_player.name + "denied the request");
        int _slot = m_dockMenu.DockManager.GetDockingSlotFromPhotonPlayer(_player);
        if (_slot != -1)
        {
            Global.HudCamera.Hud.Alert(_player.name + " denied your request.", false);
            m_dockMenu.SetSlotState(_slot, DockPlayerSlot.SharingState.ASK);
        }                
    }
}
