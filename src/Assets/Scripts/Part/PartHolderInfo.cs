/*
 * Turns a part's per-mark Yin and Yan stat arrays into two display tables: a six-column quick view
 * and an ordered details view. The constructor runs Init at once, and Init can be called again to
 * rebuild every table from the same or an updated part. Both value tables are indexed [mark,
 * column, side], with side 0 for Yin and 1 for Yan.
 */
using UnityEngine;

public class PartHolderInfo {
  private string[] m_quickStatsTexts;
  private float[, ,] m_quickStats;
  private string[] m_detailsTexts;
  private float[, ,] m_detailsStats;

  // Stat indices shown in the quick view, one row per part type (-1 shows the type)
  private int[,] m_displayedStats = new int[,] {
    { 1, 20, 0 },
    { 5, 17, 18 },
    { 19, 18, 20 },
    { 20, 21, 22 },
    { -1, 37, 29 },
    { -1, 37, 29 },
    { 3, 8, 9 },
    { 6, 7, 2 },
    { 24, 23, 17 },
    { 27, 26, 25 },
    { 0, 1, 2 },
    { 0, 1, 2 } };

  /// <summary>
  /// Details slot k holds stat DetailStatsOrder[k]. The 29 entries omit stats 0 to 5, 19, 36 and
  /// 37, so with 38 stats the last nine slots keep null names and zero values.
  /// </summary>
  public static int[] DetailStatsOrder = new int[] {
    6, 7, 8, 9, 13, 15, 14, 10, 12, 11,
    16, 18, 20, 21, 22, 17, 23, 24, 25, 26,
    27, 28, 29, 30, 31, 32, 33, 34, 35 };


  public PartHolderInfo(PartInfo _info) {
    RefinedStatsInfo(_info);
  }


  private void RefinedStatsInfo(PartInfo _info) {
    Init(_info);
  }

  public void Init(PartInfo _info) {
    int iter = 0;
    int quickStatsTextsLength = m_displayedStats.GetLength(1);
    m_quickStatsTexts = new string[quickStatsTextsLength + 3];
    // Columns 0 to 2 come from the part type's row of m_displayedStats, and columns 3 to 5 always
    // hold Weight, PowerConsumption and Heat. Stat counts are read from mark 0, so all marks must
    // have the same length.
    m_quickStats = new float[_info.PartStatsYin.Length, m_quickStatsTexts.Length, 2];
    m_detailsTexts = new string[_info.PartStatsYin[0].Length];
    m_detailsStats = new float[_info.PartStatsYin.Length, m_detailsTexts.Length, 2];
    for (int j = 0; j < _info.PartStatsYin.Length; j++) {
      iter = 0;
      for (int i = 0; i < _info.PartStatsYin[j].Length; i++) {
        for (int k = 0; k < quickStatsTextsLength; k++) {
          // PartType selects the row, so it must be 0 to 11. For example, type 1 has the row {5,
          // 17, 18}, which puts stat 5 in column 0, stat 17 in column 1 and stat 18 in column 2.
          if (iter < quickStatsTextsLength && m_displayedStats[_info.PartType, k] == i) {
            m_quickStatsTexts[k] = ((Stats.StatName)i).ToString();
            m_quickStats[j, k, 0] = _info.PartStatsYin[j][i];
            m_quickStats[j, k, 1] = _info.PartStatsYan[j][i];
            iter++;

            // Forcing k past the bound ends the search, so one stat fills at most one column.
            k = 100;
          }
        }
        for (int k = 0; k < DetailStatsOrder.Length; k++) {
          if (DetailStatsOrder[k] == i) {
            // Names are written once, on mark 0; += onto the initially null slot yields just the
            // name.
            if (j == 0) m_detailsTexts[k] += ((Stats.StatName)i).ToString();
            m_detailsStats[j, k, 0] = _info.PartStatsYin[j][i];
            m_detailsStats[j, k, 1] = _info.PartStatsYan[j][i];
            k = 100;
          }
        }
      }
      // A -1 column shows the part type number itself on both sides instead of a stat.
      if (m_displayedStats[_info.PartType, 0] == -1) {
        m_quickStats[j, 0, 0] = _info.PartType;
        m_quickStats[j, 0, 1] = _info.PartType;
      }
      m_quickStats[j, 3, 0] = _info.PartStatsYin[j][(int)Stats.StatName.Weight];
      m_quickStats[j, 4, 0] = _info.PartStatsYin[j][(int)Stats.StatName.PowerConsumption];
      m_quickStats[j, 5, 0] = _info.PartStatsYin[j][(int)Stats.StatName.Heat];
      m_quickStats[j, 3, 1] = _info.PartStatsYan[j][(int)Stats.StatName.Weight];
      m_quickStats[j, 4, 1] = _info.PartStatsYan[j][(int)Stats.StatName.PowerConsumption];
      m_quickStats[j, 5, 1] = _info.PartStatsYan[j][(int)Stats.StatName.Heat];
    }
    if (m_displayedStats[_info.PartType, 0] == -1) m_quickStatsTexts[0] = "Type";
    m_quickStatsTexts[3] = Stats.StatName.Weight.ToString();
    m_quickStatsTexts[4] = Stats.StatName.PowerConsumption.ToString();
    m_quickStatsTexts[5] = Stats.StatName.Heat.ToString();
  }

  /// <summary>
  /// These return the internal arrays themselves, so any caller shares the data Init fills.
  /// </summary>
  public string[] QuickStatsTexts { get { return m_quickStatsTexts; } }
  public float[, ,] QuickStats { get { return m_quickStats; } }
  public string[] DetailsTexts { get { return m_detailsTexts; } }
  public float[, ,] DetailsStats { get { return m_detailsStats; } }
}
