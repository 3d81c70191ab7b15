/*
 * Builds the level's terrain at start from prefabs loaded by path. For each of the AREA_AMOUNT
 * areas it picks one variant with a seeded random number and parents it under one container
 * object, placing one area per frame. The seed comes from the current Photon room name, so every
 * client in the same room that makes the same calls in the same order picks the same variants.
 */
using UnityEngine;

public class TerrainRandomator : MonoBehaviour
{
    public const int    AREA_AMOUNT = 3;

    public enum TerrainType
    {
        Cube, Hedron, COUNT
    }

    public TerrainType  Type;
    /// <summary>
    /// Entry i is the number of variants of area i+1. Both terrain types read this same array.
    /// </summary>
    public int[]        CubeAmounts = new int[AREA_AMOUNT];
    
    private int         m_randomSeed = -1;

    
	private void Start ()
    {
        RandomTerrain();
	}

	
    private void Update ()
    {

	}

    
    public void RandomTerrain()
    {
        switch (Type)
        {
        case TerrainType.Cube:
            StartCoroutine(SpawnTerrain(TerrainType.Cube, CubeAmounts));
            break;
        case TerrainType.Hedron:
            StartCoroutine(SpawnTerrain(TerrainType.Hedron, CubeAmounts));
            break;
        }
    }

    /// <summary>
    /// Coroutine: the yield after each area spreads the loading over AREA_AMOUNT frames. Example:
    /// _amounts[0] = 3 and a draw of 2 give the path "_Terrain/A1_Cube_2".
    /// </summary>
    System.Collections.IEnumerator SpawnTerrain(TerrainType _type, int[] _amounts)
    {
        GameObject terrainContainer = (GameObject)Instantiate(new GameObject());
        terrainContainer.name = "TerrainContainer";

        for (int i = 0; i < AREA_AMOUNT; ++i)
        {
            // Random.Range on ints excludes its upper bound, so adding 1 gives a variant number
            // from 1 to _amounts[i] inclusive.
            int randomNum = NetworkRandomInt(1, _amounts[i] + 1);
            string path = "_Terrain/A" + (i + 1).ToString() + "_" + _type.ToString() + "_" + randomNum.ToString();
            Transform trans =(Transform)Instantiate(Resources.Load(path, typeof(Transform)));
            trans.parent = terrainContainer.transform;
            yield return null;
        }
        Debug.Log("Done Loading Terrain " + Time.timeSinceLevelLoad);
    }

    public int NetworkRandomInt(int _from, int _to)
    {
        // The seed is computed once, as the sum of the character codes of the first three
        // characters of the room name. The room name therefore needs at least three characters.
        if (m_randomSeed == -1)
        {
            string n = PhotonNetwork.room.name;
            m_randomSeed = n[0] + n[1] + n[2];
        }
        // Reseeding with a value that grows by one on each call makes the n-th result depend only
        // on the room name and n, not on other uses of Random in between.
        Random.seed = m_randomSeed++;

        return Random.Range(_from, _to);
    }
}
