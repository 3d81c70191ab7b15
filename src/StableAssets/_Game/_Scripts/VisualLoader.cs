/*
 * Caches instantiated part visuals per part type so that a part shown again is not loaded from
 * Resources anew. Each type index has a list of LoadedVisual entries keyed by part ID;
 * GetPartVisual returns a cached entry or instantiates the prefab from that type's folder, and
 * evicts the oldest entry once a type holds more than NbPartPerTypes. Callers hand visuals back
 * with PutVisualBack. The object survives scene changes but empties its cache when a gameplay or
 * menu scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisualLoader : MonoBehaviour
{

    /// <summary>
    /// Indexed by the part type passed to GetPartVisual; indices 4 and 5 share the weapons folder.
    /// </summary>
    private string[] PathToVisuals = new string[] { "_Parts/_Visuals/_Hulls/", "_Parts/_Visuals/_Cockpits/", "_Parts/_Visuals/_Wings/", 
        "_Parts/_Visuals/_Thrusters/", "_Parts/_Visuals/_Weapons/", "_Parts/_Visuals/_Weapons/", "_Parts/_Visuals/_PowerCores/", 
        "_Parts/_Visuals/_Shields/", "_Parts/_Visuals/_MainComputers/", "_Parts/_Visuals/_WeaponControlUnits/", "_Parts/_Visuals/_Species/",
        "_Parts/_Visuals/_SpecialAbilities/"};

    /// <summary>
    /// One list per part type, re-sorted by LastLoadedTime on each cache hit so the first entry is
    /// the oldest.
    /// </summary>
    private List<LoadedVisual>[] m_loadedVisualArray = new List<LoadedVisual>[13];
    private Transform[] m_partTypes = new Transform[13];

    /// <summary>
    /// Cap per type; loading one visual more than this destroys the oldest one.
    /// </summary>
    public int NbPartPerTypes = 5;


    void Awake()
    {
        DontDestroyOnLoad(this);

        for (int i = 0; i < m_loadedVisualArray.Length; i++)
        {
            m_loadedVisualArray[i] = new List<LoadedVisual>();
        }
    }
    /// <summary>
    /// Ascending order puts the earliest LastLoadedTime first, which is the entry GetPartVisual
    /// evicts.
    /// </summary>
    int SortLoadedVisual(LoadedVisual _lv1, LoadedVisual _lv2)
    {
        return _lv1.LastLoadedTime.CompareTo(_lv2.LastLoadedTime);
    }

    void OnLevelWasLoaded(int level)
    {
        // Only scene names equal to "GamePlay" or containing "Menu" clear the cache; other loads
        // keep it.
        if (Application.loadedLevelName == "GamePlay" || Application.loadedLevelName.Contains("Menu"))
        {
            for (int i = 0; i < m_loadedVisualArray.Length; i++)
            {
                for (int j = 0; j < m_loadedVisualArray[i].Count; j++)
                {
                    if (m_loadedVisualArray[i][j] != null)
                    {
                        Destroy(m_loadedVisualArray[i][j].gameObject);
                    }
                }
                m_loadedVisualArray[i].Clear();
            }
        }
    }


    public Transform GetHullVisual(int _partID)
    {
        return GetPartVisual(0, _partID);
    }
    
    public Transform GetCockpitVisual(int _partID)
    {
        return GetPartVisual(1, _partID);
    }

    public Transform[] GetWingsVisual(int _partID)
    {
        // Both slots stay null when no visual exists for the part ID, including ID 0.
        Transform[] wings = new Transform[2];
        Transform wingsContainer = GetPartVisual(2, _partID);
        if (wingsContainer)
        {
            wingsContainer.gameObject.SetActive(true);
            wings[0] = wingsContainer.Find("Wing1Model");
            wings[1] = wingsContainer.Find("Wing2Model");
            wingsContainer.gameObject.SetActive(false);
        }

        return wings;
    }


    public Transform[] GetThrustersVisual(int _partID)
    {
        Transform[] thrusters = new Transform[6];
        // Slot 0 is the container's own "Thruster1"; slots 1 to 5 are new copies of it made with
        // Instantiate.
        Transform thrusterContainer = GetPartVisual(3, _partID);
        if (thrusterContainer)
        {
            thrusterContainer.gameObject.SetActive(true);
            thrusters[0] = thrusterContainer.Find("Thruster1");
            for (int i = 1; i < thrusters.Length; i++)
            {
                thrusters[i] = Instantiate(thrusters[0]) as Transform;
            }
            thrusterContainer.gameObject.SetActive(false);
        }

        return thrusters;
    }
    
    private Transform GetPartVisual(int _dbPartType, int _partID)
    {
        List<LoadedVisual> refVisuals = m_loadedVisualArray[_dbPartType];
        // Lookup is by part ID within the list of the given type only.
        int index = refVisuals.FindIndex(lv => lv.PartID == _partID);

        // Check if it's already loaded
        if (index != -1)
        {
            Transform visual = refVisuals[index].Load(); // return visual
            // Re-sorting after the hit keeps index 0 on the oldest LastLoadedTime, so the eviction
            // below picks it.
            refVisuals.Sort(SortLoadedVisual); // Change order
            return visual;
        }

        // Else load Visual and add it to list

        Transform prefab = null;
        Transform visualInstance = null;

        // Part ID 0 loads nothing and yields null; otherwise the path is the type folder plus the
        // part's visual name from StatsManager.
        prefab = (_partID != 0 ? (Transform)Resources.Load(PathToVisuals[_dbPartType] + StatsManager.GetPart(_partID).PartVisualName, typeof(Transform)) : null);

        if (prefab)
        {
            // If the part type holder doesn't exists, create it
            string typeName = ((StatsManager.BDPartsEnum)_dbPartType).ToString();
            // Holders are arranged as one child per part type, named from
            // StatsManager.BDPartsEnum, with one child per part ID beneath it; both are reused if
            // already present.
            Transform typeHolder = transform.Find(typeName);
            if (!typeHolder)
            {
                typeHolder = (new GameObject(typeName)).transform;
                typeHolder.parent = transform;
                m_partTypes[_dbPartType] = typeHolder;
            }

            Transform partHolder = transform.Find(((StatsManager.BDPartsEnum)_dbPartType) + "/" + _partID);
            if (!partHolder)
            {
                partHolder = (new GameObject(_partID.ToString())).transform;
                partHolder.parent = typeHolder;
            }
            visualInstance = (Transform)Instantiate(prefab);
            visualInstance.gameObject.AddComponent(typeof(LoadedVisual)); // Add Load Script
            refVisuals.Add(visualInstance.GetComponent<LoadedVisual>()); // Add Load script in List
            // The new entry is appended last and stays unsorted until the next cache hit.
            refVisuals[refVisuals.Count - 1].Init(_dbPartType, _partID, partHolder); // (it was just added last)
        }

        // Delete least used visual 
        if (refVisuals.Count == NbPartPerTypes + 1)
        {
            GameObject root = refVisuals[0].transform.parent.gameObject;
            refVisuals.RemoveAt(0);
            Destroy(root);
        }
        
        // Returns null when nothing was instantiated.
        return visualInstance != null ? refVisuals[refVisuals.Count - 1].Load() : null;
    }

    /// <summary>
    /// Reparents the visual under its cached entry's Parent and deactivates it; if the entry for
    /// that part ID was evicted, only an error is logged and the visual stays where it is.
    /// </summary>
    public void PutVisualBack(Transform _visual, int _partID, int _dbPartType)
    {
        List<LoadedVisual> refVisuals = m_loadedVisualArray[_dbPartType];
        int index = refVisuals.FindIndex(lv => lv.PartID == _partID);

        if (index != -1)
        {

            _visual.parent = refVisuals[index].Parent;
            _visual.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("Visual of the part " + _partID + " was unloaded while it was used.");
        }
    }

}
