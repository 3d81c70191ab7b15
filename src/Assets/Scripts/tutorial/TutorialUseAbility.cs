/*
 * Completes its objective when the player triggers the species or add-on ability chosen in
 * ListenedAbility.
 */
using UnityEngine;

public class TutorialUseAbility : TutorialObjective {
	public enum ListenedAbilities {Species, AddOn}
	public ListenedAbilities ListenedAbility;

	private Ship m_playerShip;

	public void Init(int _stepID)
	{
		base.Init(_stepID);
		m_playerShip = ConnectedShipList.LocalPlayer.PlayerCurrentShip;
	}

	// Update is called once per frame
	protected new void Update () {
		base.Update();

		if (!m_isComplete)
		{
			bool inputted = false;
			
			// Without a captured ship, input is ignored and the objective cannot complete.
			if(m_playerShip)
				inputted = ListenedAbility == ListenedAbilities.Species?ControlsInput.ActiveSpeciesAbility() : ControlsInput.ActiveAddOnAbility();

			if (inputted)
				Complete();
		}
	}
}
