/*
 * A homing missile that, once fired, turns toward its target every frame while the base
 * projectile's move force pushes it forward.
 */
using UnityEngine;

public class Missiles : Projectile {
		
	public float TargetMovePrediction = 0.03f;
	public float PredictionMin = 1;
	public float LookTime = 0.6f;
	protected float m_lookTimer;
	protected MovableObject m_targetMovable;
	private float LookSpeed = 50;
	
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
	    if(m_shot) {
			// RotateTowards turns by at most LookSpeed * deltaTime radians per frame. At 60 fps
			// that is about 0.83 radians.
			m_transform.forward = Vector3.RotateTowards(m_transform.forward, (GetTarget() - m_transform.position).normalized, LookSpeed * Time.deltaTime, 0);
	    }
				
		base.Update();
	}

	protected override void UpdateMovement()
	{
		if(m_shot)
		{
			UpdateMoveForce();
		}
	}
	

	public override void FireProjectile(bool _aimingHead, TargetableObject _lookAtTarget, int _lookTargetPoint, Vector3 _position, Vector3 _forward, bool _left)
	{
		base.FireProjectile(_aimingHead, _lookAtTarget, _lookTargetPoint, _position, _forward, _left);
		m_targetMovable = LookAtTarget.GetComponent<MovableObject>();
		m_lookTimer = 0;
		// Faces the target at once, so flight starts already aimed.
		m_transform.LookAt(GetTarget());
	}

	private Vector3 GetTarget() {
		// A value of -1 selects the target's position instead of a lockable point.
		return LookTargetPoint != -1 ? LookAtTarget.GetLockablePointTransformPosition(LookTargetPoint) : LookAtTarget.transform.position;
	}	
}
