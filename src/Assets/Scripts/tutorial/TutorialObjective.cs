/*
 * Base for tutorial objectives: Complete tells the owning step about the completion at once, then
 * confirms it either immediately or after WaitingTime seconds counted in Update.
 */
using UnityEngine;

public class TutorialObjective : MonoBehaviour
{
	public bool PlaySoundOnComplete;
	public bool DelayedComplete = true;
	public float WaitingTime = 5;
	protected bool m_isComplete = false;
	public int Step = -1;
	/// <summary>
	/// -1 means no completion is pending; from 0 it counts up to WaitingTime, and then RealComplete
	/// runs.
	/// </summary>
	private float m_completeTimer = -1;

	public void Init(int _stepID)
	{
		Step = _stepID;
		m_isComplete = false;
		m_completeTimer = -1;
	}

	protected void Update()
	{
		if (m_completeTimer >= 0 && m_completeTimer < WaitingTime)
		{
			m_completeTimer += Time.deltaTime;
		}
		else if (m_completeTimer >= WaitingTime)
		{
			RealComplete();
		}
	}
	
	/// <summary>
	/// Each call increments the step's objective count again, so subclasses test m_isComplete
	/// before calling it.
	/// </summary>
	public void Complete()
	{
		if (PlaySoundOnComplete)
			Global.TutorialManager.PlayCompleteSound();
		
		// Step stays -1 until Init receives an index, and while it is -1 no step is notified.
		if (Step != -1)
			Global.TutorialManager.Steps[Step].ObjectivePreComplete();
		m_isComplete = true;
		
		if (!DelayedComplete)
		{
			RealComplete();
		}
		else
		{
			m_completeTimer = 0;
		}
	}

	private void RealComplete()
	{
		if (Step != -1)
			Global.TutorialManager.Steps[Step].ObjectiveComplete();
		
		m_completeTimer = -1;
	}

	protected void OnDisable()
	{
		// Disabling cancels a pending delayed completion, so the step never receives
		// ObjectiveComplete for it.
		m_completeTimer = -1;
	}
}
