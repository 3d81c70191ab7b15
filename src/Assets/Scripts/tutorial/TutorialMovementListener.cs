/*
 * Completes its objective once the player has pushed one rotation axis strongly in both
 * directions.
 */
using UnityEngine;

public class TutorialMovementListener : TutorialObjective
{
	public ListeningMovement MovementListened;
	/// <summary>
	/// These flags latch: once an input passes 0.9 in absolute value the flag stays true until
	/// OnDisable, so the two directions may come on different frames and in either order.
	/// </summary>
	[SerializeField] private bool m_positiveMovement = false;
	[SerializeField] private bool m_negativeMovement = false;

	protected new void Update ()
	{
		switch (MovementListened)
		{
		case ListeningMovement.YAW:
			m_negativeMovement = m_negativeMovement || Mathf.Abs(ControlsInput.YawLeft()) > 0.9f;
			m_positiveMovement = m_positiveMovement || Mathf.Abs(ControlsInput.YawRight()) > 0.9f;
			break;
		case ListeningMovement.PITCH:
			m_negativeMovement = m_negativeMovement || Mathf.Abs(ControlsInput.PitchDown()) > 0.9f;
			m_positiveMovement = m_positiveMovement || Mathf.Abs(ControlsInput.PitchUp()) > 0.9f;
			break;
		case ListeningMovement.ROLL:
			m_negativeMovement = m_negativeMovement || Mathf.Abs(ControlsInput.RollLeft()) > 0.9f;
			m_positiveMovement = m_positiveMovement || Mathf.Abs(ControlsInput.RollRight()) > 0.9f;
			break;

		default: break;
		}
		
		// Both directions are needed. For example, a full yaw left followed later by a full yaw
		// right completes a YAW objective.
		if (!m_isComplete && m_positiveMovement && m_negativeMovement)
			Complete();
		
		base.Update();
	}
	
	void OnDisable()
	{
		// The base call cancels any pending delayed completion, and clearing the latches makes a
		// re-enabled objective require both directions again.
		base.OnDisable();
		m_positiveMovement = false;
		m_negativeMovement = false;
	}
	
	public enum ListeningMovement {YAW, PITCH, ROLL}
}
