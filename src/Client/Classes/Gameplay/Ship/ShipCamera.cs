/*
 * Each frame while a ship is set, builds a local target position and rotation for the camera from
 * the ship's local velocity and angular velocity, then passes a lerp toward them to the
 * CameraShaker through RealPosition and RealRotation. When the ship's target object reports
 * destroyed, a one-time setup picks a point beside the ship, pulls it back from any obstacle,
 * unparents the camera and smooth-damps toward that point while looking at the ship.
 * m_destructionStart is shared by Update and both Attach overloads: it gates that setup and is
 * re-armed on docking or attaching.
 */
using UnityEngine;

public class ShipCamera : MonoBehaviour {
	
	/// <summary>
	/// Speed at which the angular multipliers reach their high-speed values; Lerp clamps its
	/// factor, so any forward speed of 22 or more gives the high value.
	/// </summary>
	private const float HIGH_SPEED = 22f;
	
	public Ship TargetShip;
	public bool IsTeleportCamera = true;
	/// <summary>
	/// Only z is read, as the upper bound on the camera's local z after the velocity pull-back.
	/// </summary>
	public Vector3 PositionCap;
	public Vector3 PositionOffset = new Vector3(0f,1.5f,-2.75f);
	public Vector3 VelocityModifier = new Vector3(0.1f,0.1f,0.1f);
	public Vector3 AngularModifier = new Vector3(0.1f,0.1f,0.1f);
	public Vector3 AngularHighSpeedMultiplier = new Vector3(1f,1f,1f);
	public Vector3 AngularLowSpeedMultiplier = new Vector3(0.1f,0.1f,0.1f);
	public Vector3 AngularMovementModifier = new Vector3(0.1f,0.1f,0.1f);
	public float MovementSpeed = 1f;
	public float RotationSpeed = 1f;
	
	private CameraShaker m_shaker;
	/// <summary>
	/// True while the destruction setup has not yet run for the current target.
	/// </summary>
	private bool m_destructionStart = true;
	private Vector3 m_destructionTargetPos;
	private Vector3 m_currentDestructionPos;
	private Vector3 m_destructionMoveVelocity;

	void Awake()
    {
		m_shaker = GetComponent<CameraShaker>();
		// A non-teleport camera switches itself and its shaker off and registers as
		// Global.MainCamera; it only runs again after the Attach overload that takes a ship.
		if (!IsTeleportCamera) {
			enabled = false;
			m_shaker.enabled = false;
			Global.MainCamera = this;
		}
    }


    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update () {
		if(TargetShip)
        {
			Vector3 targetVelocity = TargetShip.GetLocalVelocity();
			Vector3 targetAngular = TargetShip.GetAngularVelocity();
			Vector3 targetPosition = Vector3.zero;
			Quaternion targetRotation = Quaternion.identity;
            if (!TargetShip.TargetObj.IsTargetDestroyed) {
				targetPosition = PositionOffset;
				
				// The camera falls back with forward speed: offset z -2.75, modifier 0.1 and speed
				// 20 give -2.75 - 2 = -4.75; the cap only limits positive values, such as when
				// moving backward.
				targetPosition.z += -targetVelocity.z * VelocityModifier.z;
				if(targetPosition.z > PositionCap.z)
					targetPosition.z = PositionCap.z;
				
				// The clamp only affects the lerp factor below, since z velocity was already used
				// for the pull-back.
				if(targetVelocity.z > 25f)
					targetVelocity.z = 25f;
				// Example: speed 11 gives factor 0.5, so a low multiplier of 0.1 and a high one of
				// 1 blend to 0.55.
				float multiplier = Mathf.Lerp(AngularLowSpeedMultiplier.z, AngularHighSpeedMultiplier.z, targetVelocity.z / HIGH_SPEED);
				targetPosition.x += targetAngular.z * AngularMovementModifier.z * multiplier;
				
				// Roll, pitch and yaw are composed in that order; angular speed times modifier
				// times -15 becomes the angle in degrees given to AngleAxis.
				targetRotation *= Quaternion.AngleAxis(targetAngular.z  * AngularModifier.z * -15 * multiplier,Vector3.forward);
				multiplier = Mathf.Lerp(AngularLowSpeedMultiplier.y, AngularHighSpeedMultiplier.y, targetVelocity.z / HIGH_SPEED);
				targetPosition.y += - targetAngular.x  * AngularMovementModifier.y * multiplier;
				targetRotation *= Quaternion.AngleAxis(targetAngular.x  * AngularModifier.y * -15 * multiplier,Vector3.right);
				
				
				multiplier = Mathf.Lerp(AngularLowSpeedMultiplier.x, AngularHighSpeedMultiplier.x, targetVelocity.z / HIGH_SPEED);
				targetPosition.x += -targetAngular.y * AngularMovementModifier.x * multiplier;
				targetRotation *= Quaternion.AngleAxis(targetAngular.y  * AngularModifier.x * -15 * multiplier,Vector3.up);
            } else {
                if (m_destructionStart) {
					m_destructionStart = false;
                    // Point 30 right, 20 up and 10 forward in the ship's local space, converted to
                    // world space.
                    m_destructionTargetPos = TargetShip.transform.TransformPoint(new Vector3(30, 20, 10));
					RaycastHit hit;
                    if(Physics.Linecast(transform.position, m_destructionTargetPos, out hit))
                        m_destructionTargetPos = hit.point + (m_destructionTargetPos - transform.position).normalized * -2f;
                    Debug.DrawLine(transform.position, m_destructionTargetPos, Color.white, 50);

					// Smoothing starts from where the camera is now.
					m_currentDestructionPos = transform.position;
                }

                // Unparenting makes localPosition equal world position, so the world-space target
                // below lerps correctly against it.
                if (transform.parent == TargetShip.MultiplayerDisable.transform)
                    transform.parent = null;

                // Smooth time 0.3 seconds, top speed 10 units per second.
                m_currentDestructionPos = Vector3.SmoothDamp(m_currentDestructionPos, m_destructionTargetPos, ref m_destructionMoveVelocity, 0.3f, 10);

				targetPosition = m_currentDestructionPos;
				targetRotation = Quaternion.LookRotation( TargetShip.transform.position - transform.position );
			}
			
			// Docking after a destruction re-arms the setup and reparents the camera at the normal
			// offset.
			if(TargetShip.Docked && !m_destructionStart) {
				m_destructionStart = true;
				if(transform.parent != TargetShip.MultiplayerDisable.transform)
				{
					transform.parent = TargetShip.MultiplayerDisable.transform;
					transform.localPosition = PositionOffset;
				}

			}
			
			
			// The factor depends on frame time: MovementSpeed 1 at 60 fps closes about 1.7% of the
			// gap per frame.
			m_shaker.RealPosition = Vector3.Lerp(transform.localPosition,
			                                     targetPosition,
			                                     MovementSpeed * Time.deltaTime);
			
			m_shaker.RealRotation = Quaternion.Lerp(transform.localRotation,
			                                     targetRotation,
			                                     RotationSpeed * Time.deltaTime);

        }            
	}
	
	/// <summary>
	/// With _detachFromOld the camera drops its ship and turns itself and the shaker off before
	/// moving to the new parent.
	/// </summary>
	public void Attach(Transform _parentTransform, bool _detachFromOld = true)
	{
		m_destructionStart = true;

		if(_detachFromOld)
		{			
			m_shaker.enabled = false;
			TargetShip = null;
			enabled = false;
		}
		transform.parent = _parentTransform;
		
		transform.ResetLocal(true);
	}
	
	/// <summary>
	/// Enables the camera first, then calls the other overload with false so the ship just set is
	/// kept.
	/// </summary>
	public void Attach(Transform _parentTransform, Ship _targetShip)
	{
		TargetShip = _targetShip;
		
		enabled = true;
		m_shaker.enabled = true;
		
		Attach(_parentTransform, false);
	}
	
	void OnDestroy()
	{
	
	}
	
	public CameraShaker Shaker
	{
		get
		{
			return m_shaker;
		}
	}

	public void Hit(float _damage)
	{
        if (m_shaker)
        {
            if (_damage <= 60)
            {
                m_shaker.SingleShake();
            }
            else
            {
                // The cast happens before the division: damage 100 gives 50 / 10 = 5 shakes, 61
                // gives 1 which the clamp lifts to 4, and 200 gives 15 which is cut to 12.
                int shakeCount = (int)(_damage - 50) / 10;
                shakeCount = Mathf.Clamp(shakeCount, 4, 12);
                m_shaker.MultipleShake(m_shaker.SingleShakeAmplitude * 1f, m_shaker.SingleShakeSpeed * 2f, shakeCount);
            }
        }
	}
}
