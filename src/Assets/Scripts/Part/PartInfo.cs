/*
 * Holds one part's catalogue data: four marks, each with a name, descriptions and 38 stat values
 * for a Yin side and a Yan side. The constructor sizes all per-mark arrays so callers can fill
 * them by index. RefineStats builds or rebuilds a PartHolderInfo from the current stats, and
 * RefinedInfo returns it, or null before the first call. ConvertToDBString writes the basic fields
 * followed by one pipe-separated segment for each chosen mark and side.
 */
using UnityEngine;

[System.Serializable]
public class PartInfo {
  public int PartID;
  public string PartName = string.Empty;
  public string PartKeyword = string.Empty;
  public string[] PartMarkName;
  public int PartRank;
  public int PartType;
  public string[] PartDescription;
  public string[] PartShortDescription;
  public string PartCompability = string.Empty;
  public Part.SpeciesID SpeciesOrigin;
  public float[][] PartStatsYin;
  public float[][] PartStatsYan;

  public bool[] PartStatsYinLoaded;
  public bool[] PartStatsYanLoaded;

  public PartRequirement PartReq;
  public int MasteryPoints; //POINTS DE MAITRISE
  public bool[] BoughtMarks;
  public int[][] BinaryDamageTypes;
  public DamageTypeManager.DamageTypes[][][] DamageTypes;
  public string PartVisualName;

  public bool Available; //Cette pièce est-elle disponible? Ou en développement?
  public bool Unlocked;

  public int WeaponTypeID = -1;

  private PartHolderInfo m_partHolderInfo;

  public PartInfo() {

    // Side 0 is Yin and side 1 is Yan, matching how ConvertToDBString reads BinaryDamageTypes.
    int typesOfDamages = 2;
    int marksLength = 4;

    PartStatsYinLoaded = new bool[marksLength];
    PartStatsYanLoaded = new bool[marksLength];
    PartStatsYin = new float[marksLength][];
    PartStatsYan = new float[marksLength][];
    for (int k = 0; k < PartStatsYin.Length; k++) {
      // Each mark holds 38 stats indexed by Stats.StatName, and PartHolderInfo sizes its details
      // table from this length.
      PartStatsYin[k] = new float[38];
      PartStatsYan[k] = new float[38];
    }
    PartMarkName = new string[marksLength];
    PartDescription = new string[marksLength];
    PartShortDescription = new string[marksLength];
    for (int i = 0; i < marksLength; i++) {
      PartMarkName[i] = string.Empty;
      PartDescription[i] = string.Empty;
      PartShortDescription[i] = string.Empty;
    }

    DamageTypes = new DamageTypeManager.DamageTypes[typesOfDamages][][];
    BinaryDamageTypes = new int[typesOfDamages][];
    for (int j = 0; j < typesOfDamages; j++) {
      BinaryDamageTypes[j] = new int[marksLength];
      DamageTypes[j] = new DamageTypeManager.DamageTypes[marksLength][];
      for (int i = 0; i < marksLength; i++) {
        // Every mark starts with an empty damage type list rather than null.
        DamageTypes[j][i] = new DamageTypeManager.DamageTypes[0];
      }
    }
  }

  /// <summary>
  /// Call this after changing stats, because the holder copies the values when it is built. An
  /// existing holder is refilled in place instead of being replaced.
  /// </summary>
  public void RefineStats() {

    if (m_partHolderInfo == null) {
      m_partHolderInfo = new PartHolderInfo(this);
    } else {
      m_partHolderInfo.Init(this);
    }

  }

  public void PrintPartStats(int _mark, int _mode) {
    // PartType + 10 + PartID is added as numbers before string concatenation begins, so type 2 and
    // ID 5 print as 17.
    string stats = PartType + 10 + PartID + ":" + PartName + '\n' + "Mark:" + _mark + '\n';

    float[][] usedStats = _mode == 0 ? PartStatsYin : PartStatsYan;
    // _mark is 1-based, so 1 reads index 0; _mode 0 selects Yin and any other value selects Yan.
    for (int i = 0; i < usedStats[_mark - 1].Length; i++) {
      stats += (Stats.StatName)i + ":" + usedStats[_mark - 1][i].ToString() + '\n';
    }
    Debug.Log(stats);
  }

  /// <summary>
  /// Returns the part as a string representing it, ready to be sent to database
  /// </summary>
  public string ConvertToDBString(bool[] _marks) {
    string result = string.Empty;
    string tempString = ConvertBasicInfoToString();
    result = tempString;
    // _marks is indexed like the mark arrays, so it may hold at most four flags. For example,
    // {true, false, true, false} with PartCompability "12" gives the basic info followed by Mk1
    // Yin, Mk1 Yan, Mk3 Yin and Mk3 Yan segments.
    for (int m = 0; m < _marks.Length; m++) {
      if (_marks[m]) {
        result += "|";
        result += "Mk" + (m + 1).ToString() + ":";
        result += string.Empty + PartMarkName[m] + ":";
        result += string.Empty + PartDescription[m] + ":";
        result += string.Empty + PartShortDescription[m] + ":";
        result += "Yin:";
        // Each segment holds the header fields, the side label, that side's BinaryDamageTypes
        // value, then all 38 stats separated by colons.
        result += BinaryDamageTypes[0][m];
        for (int i = 0; i < PartStatsYin[m].Length; i++) {
          result += ":" + PartStatsYin[m][i].ToString();
        }
        // A Yan segment is written only when PartCompability contains the character 2.
        if (PartCompability.Contains("2")) {
          result += "|";
          result += "Mk" + (m + 1).ToString() + ":";
          result += string.Empty + PartMarkName[m] + ":";
          result += string.Empty + PartDescription[m] + ":";
          result += string.Empty + PartShortDescription[m] + ":";
          result += "Yan:";
          result += BinaryDamageTypes[1][m];
          for (int i = 0; i < PartStatsYan[m].Length; i++) {
            result += ":" + PartStatsYan[m][i].ToString();
          }
        }
      }
    }
    return result;
  }



  private string ConvertBasicInfoToString() {
    string result = string.Empty;
    result += PartID.ToString() + ":";
    // SpeciesOrigin is written one higher than its enum value, and PartType is written as its
    // BDPartsEnum name.
    result += ((int)SpeciesOrigin + 1).ToString() + ":";
    result += ((StatsManager.BDPartsEnum)PartType).ToString() + ":";
    result += PartName + ":";
    result += PartKeyword + ":";
    result += PartRank + ":";

    result += PartCompability + ":";
    // PartReq must be set. Each mark contributes XP;price, with pairs joined by colons, for
    // example 0;100:50;200.
    for (int i = 0; i < PartReq.MarkXP.Length; i++) {
      result += (i > 0 ? ":" : string.Empty) + PartReq.MarkXP[i].ToString() + ";" + PartReq.MarkPrice[i].ToString();
    }
    result += ":";
    // ReqParts stays null unless assigned, and then the field after the final colon is left empty;
    // otherwise the IDs are joined by semicolons.
    if (PartReq.ReqParts != null) {
      for (int i = 0; i < PartReq.ReqParts.Length; i++) {
        result += (i > 0 ? ";" : string.Empty) + PartReq.ReqParts[i].ToString();
      }
    }
    return result;
  }

  /// <summary>
  /// Loop bounds come from this instance's arrays, so both parts need at least as many marks and
  /// stats. Values are written element by element into _toPart's existing arrays.
  /// </summary>
  public void CopyPartInfoStat(PartInfo _partOrigin, ref PartInfo _toPart) {
    for (int j = 0; j < PartStatsYin.Length; j++) {
      for (int i = 0; i < PartStatsYin[j].Length; i++) {
        _toPart.PartStatsYin[j][i] = _partOrigin.PartStatsYin[j][i];
        _toPart.PartStatsYan[j][i] = _partOrigin.PartStatsYan[j][i];
      }

    }
  }

  public PartHolderInfo RefinedInfo { get { return m_partHolderInfo; } }

  /// <summary>
  /// Holds XP and price for each mark, four entries each to match the marks; the constructor leaves
  /// ReqParts null.
  /// </summary>
  public class PartRequirement {
    public int[] MarkPrice;
    public int[] MarkXP;
    public int[] ReqParts;

    public PartRequirement() {
      MarkPrice = new int[4];
      MarkXP = new int[4];
    }
  }
}
