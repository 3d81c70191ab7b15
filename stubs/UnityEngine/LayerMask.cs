// Stand-in for UnityEngine.LayerMask (Unity 4 engine); not the real engine.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the game's user layers (projectiles 11 as in SpawnScript, carrier shields 13/14 as in
		// Carrier.HangarShieldLayersID, ShipShieldTeam1/2 = 15/16 as in Ship.ShipShieldLayersID).
		static readonly string[] s_names = new string[32];

		static LayerMask()
		{
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
			s_names[8] = "Terrain";
			s_names[9] = "Carrier";
			s_names[11] = "Projectiles";
			s_names[12] = "IgnoreMotionBlur";
			s_names[13] = "CarrierShieldTeam1";
			s_names[14] = "CarrierShieldTeam2";
			s_names[15] = "ShipShieldTeam1";
			s_names[16] = "ShipShieldTeam2";
		}

		public static int NameToLayer(string _name) => Array.IndexOf(s_names, _name);
	}
}
