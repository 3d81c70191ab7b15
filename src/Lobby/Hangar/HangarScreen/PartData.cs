//==============================================================
// Description : Catalog entry of a part (PartsCatalog)
//==============================================================
public class PartData
{
	public enum DamageTypes
	{
		DETONATION,
		IGNITION,
		PERFORATION
	}

	public int PartID;
	public string Name = string.Empty;
}
