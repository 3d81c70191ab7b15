using System.Globalization;

[System.Serializable]
public class GameStatsPlayer  {
	public float[] Stats = new float[3];	
	
	public GameStatsPlayer(){
		Reset();
	}
	
	public void Reset(){
		for(int i = 0; i < Stats.Length; ++i){
			Stats[i] = 0.0f;	
		}
	}
	
	/// <summary>
	/// Returns a string in the following format : stat0, stat1, stat2, stat3, stat4,
	/// </summary>
	public override string ToString()
	{
		string stats = string.Empty;
		for(int i = 0; i < Stats.Length; ++i){
			// Invariant culture keeps a comma out of the decimal point, so Parse can split on
			// commas; 1.5 becomes "1.500,".
			stats += Stats[i].ToString("0.000", CultureInfo.InvariantCulture) + ",";
		}
		return stats;
	}
	/// <summary>
	/// Takes a string and splits it into the stats fields
	/// </summary>
	/// <param name="_value">The string representing the statistics in the following format : stat0, stat1, stat2, stat3, stat4,
	/// </param>
	public void Parse( string _value ){
		if(_value == null){
			return;
		}
		string[] stats = _value.Split(",".ToCharArray());
		// Stats with no matching field keep their previous values.
		for(int i = 0; i < Stats.Length && i < stats.Length; ++i){
			float value;
			// A field that fails to parse, including an empty one, sets its stat to 0.
			float.TryParse(stats[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
			Stats[i] = value;
		
		}
		
	}

}
