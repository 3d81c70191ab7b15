/*
 * Projectile subtype that passes Start and Update to the base class and applies UpdateMoveForce in
 * UpdateMovement only after m_shot is set.
 */
using UnityEngine;

public class Rocket : Projectile
{
	protected float m_lookTimer = 0f;
	public float TargetMovePrediction = 0.03f;
	public float PredictionMin = 1.0f;
	public float LookTime = 0.6f;
	
	protected MovableObject m_targetMovable;
	
	#region MonoBehaviour
	void Start () {
		base.Start();
	}
	
	void Update () {
		base.Update();
	}
	
	protected override void UpdateMovement() {
		if(m_shot) {
			UpdateMoveForce();
		}
	}
	#endregion
}
