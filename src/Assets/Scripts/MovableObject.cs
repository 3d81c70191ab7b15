/*
 * Drives a networked rigidbody that one peer simulates and the other peers mirror. In Update, the
 * authoritative peer (the master client when AuthServerMovement is set, otherwise the owner)
 * applies torque from RotationInput and forward thrust from CurrentSpeed. It then pushes rotation,
 * position and velocity to the others through the SendTransformData RPC. Other peers store these
 * as wanted targets, may push the position ahead by ping, and ease toward them each frame.
 * FixedUpdate pulls a local player's body back out of carrier terrain it passed into, and Teleport
 * with SendTeleport snaps the other peers to one pose.
 */
using UnityEngine;

public class MovableObject : Photon.MonoBehaviour
{
    private const float NETWORK_SMOOTH_FACTOR = 4f;
    public float SpeedCap = 30000f;
    public float PredictPosition = 0.0015f;
    public bool AuthServerMovement = true;
    public bool UseSmoothPositioning;
    protected Vector3 m_wantedPosition = Vector3.zero;
    protected Quaternion m_wantedRotation = Quaternion.identity;
    public float SendTime = 1f;
    /// <summary>
    /// Starts at float.MaxValue, so the first send takes the branch that passes true and restarts
    /// the timer.
    /// </summary>
    public float m_sendTimer = float.MaxValue;
    protected bool m_sendTransformInfo = true;
    private Vector3 m_lastClientRotationInput;
    public Vector3 RotationInput;
    public float RotXRatio;
    public float RotZRatio;
    private Vector3 m_serverCurrentRotationInput;
    protected Vector3 m_networkVelocity;
    public PhotonPlayer TheOwner;
    protected bool m_ownerHasBeenInitialized;
    private Vector3 m_lastRotation;
    private Vector3 m_rotationDelta;
    private float m_currentSpeed;
    protected float m_speedTorqueModifier;
    public float MaxMouseTorque = 1f;
    protected bool m_inTeleportation;
    protected bool m_receivedTeleportPos;
    protected Vector3 m_lastPos;
    protected Rigidbody m_rigidbody;
    protected Transform m_transform;

    protected void Awake()
    {
        this.m_transform = base.transform;
        this.m_rigidbody = base.rigidbody;
        this.m_wantedPosition = this.m_transform.position;
    }

    protected void Update()
    {
        if (Global.GameStarted && this.photonView != null)
        {
            // With AuthServerMovement the master client simulates the object; otherwise only its
            // owner does.
            if ((this.AuthServerMovement && PhotonNetwork.isMasterClient) || (!this.AuthServerMovement && this.IsLocalPlayer))
            {
                this.UpdateRot();
                this.UpdateMoveForce();
                // A send goes out on most frames. Once the timer reaches SendTime, one send passes
                // true and restarts the timer, and the frames between pass false while the timer
                // counts up. ResetSendTimer moves the next send onto the true branch.
                if (this.m_sendTransformInfo && this.m_sendTimer >= this.SendTime)
                {
                    this.photonView.RPC(true, "SendTransformData", PhotonTargets.Others, new object[] { this.m_transform.rotation, this.m_transform.position, this.m_networkVelocity });
                    this.m_sendTimer = 0f;
                }
                else if (this.m_sendTimer < this.SendTime)
                {
                    this.photonView.RPC(false, "SendTransformData", PhotonTargets.Others, new object[] { this.m_transform.rotation, this.m_transform.position, this.m_networkVelocity });
                    this.m_sendTimer += Time.deltaTime;
                }
            }
            else
            {
                // Eases toward the last received rotation by 4 times the frame time, e.g. 8% of
                // the remaining angle per frame at 50 fps.
                this.m_transform.rotation = Quaternion.Lerp(this.m_transform.rotation, this.m_wantedRotation, 4f * Time.deltaTime);
                this.UpdateSmoothMove();
            }
            // Computed on every peer. eulerAngles lie in 0 to 360, so crossing that boundary shows
            // as a jump of about 360 in this delta.
            this.m_rotationDelta = this.m_transform.localRotation.eulerAngles - this.m_lastRotation;
            this.m_lastRotation = this.m_transform.localRotation.eulerAngles;
        }
    }

    protected virtual void UpdateRot()
    {
        Vector3 relativeTorque = this.RotationInput;
        // Frame-time scaling that grows slower than linear: at 1/60 s the factor is 1, and at 1/30
        // s it is (0.0333 - 0.0167*0.55)*60, about 1.45.
        relativeTorque *= (Time.deltaTime - ((Time.deltaTime - 0.01666667f) * 0.55f)) * 60f;
        relativeTorque.z *= -1f;
        // The ratios are recorded after the scaling and the z flip but before the halving below.
        this.RotXRatio = relativeTorque.x;
        this.RotZRatio = relativeTorque.z;
        // A 0.02 fixed step halves torque; the same test picks 0.75 rather than 1.5 for thrust in
        // UpdateMoveForce.
        if (Time.fixedDeltaTime == 0.02f)
        {
            relativeTorque *= 0.5f;
        }
        this.rigidbody.AddRelativeTorque(relativeTorque, ForceMode.Acceleration);
    }

    protected virtual void UpdateMoveForce()
    {
        this.rigidbody.AddRelativeForce((Vector3.forward * this.m_currentSpeed) * ((Time.fixedDeltaTime != 0.02f) ? 1.5f : 0.75f) * Time.deltaTime, ForceMode.Acceleration);
        // Stored here so SendTransformData carries it and GetWorldVelocity and GetLocalVelocity
        // can read it.
        this.m_networkVelocity = this.rigidbody.velocity;
    }

    protected void UpdateSmoothMove()
    {
        float lerpFactor = 4f * Time.deltaTime;
        float magnitude = (this.m_wantedPosition - this.m_transform.position).magnitude;
        // Close targets get up to 50% more catch-up: with 4*deltaTime = 0.08 and a 10-unit gap,
        // the factor becomes 0.08 + 0.08*0.5*0.5 = 0.1.
        if (magnitude < 20f)
        {
            lerpFactor += (lerpFactor * ((20f - magnitude) / 20f)) * 0.5f;
        }
        if (this.UseSmoothPositioning)
        {
            // 40000 is 200 squared, so gaps of 200 units or more snap instead of sliding.
            if (Vector3.SqrMagnitude(this.m_transform.position - this.m_wantedPosition) < 40000f)
            {
                this.m_transform.position = Vector3.Lerp(this.m_transform.position, this.m_wantedPosition, lerpFactor);
            }
            else
            {
                this.m_transform.position = this.m_wantedPosition;
            }
        }
        else
        {
            this.m_transform.position = this.m_wantedPosition;
        }
    }

    protected void FixedUpdate()
    {
        if (this.IsLocalPlayer)
        {
            Vector3 movement;
            float magnitude = (movement = this.m_rigidbody.position - this.m_lastPos).magnitude;
            RaycastHit hit;
            // Only moves of 1.5 to 6 units in one fixed step are ray-checked against carrier
            // terrain, starting from the previous position.
            if ((magnitude > 1.5f) && ((magnitude < 6f) && Physics.Raycast(this.m_lastPos, movement, out hit, magnitude, Global.CarrierTerrainMask)))
            {
                // Places the body 1.5 units short of the hit along the travel direction and halves
                // its speed; e.g. a 4-unit step that hits at 3 units ends 1.5 units past the old
                // position.
                this.m_rigidbody.position = hit.point - ((movement / magnitude) * 1.5f);
                this.m_rigidbody.velocity *= 0.5f;
            }
        }
        // Recorded for every object, so the next check measures exactly one fixed step of
        // displacement.
        this.m_lastPos = this.m_rigidbody.position;
    }

    public virtual void InitializeTeleportation()
    {
        // The local player already knows its destination; remote copies wait for SendTeleport to
        // set this flag.
        this.m_receivedTeleportPos = this.IsLocalPlayer ? true : false;
        this.m_inTeleportation = true;
    }

    public virtual void Teleport()
    {
        this.photonView.RPC("SendTeleport", PhotonTargets.Others, new object[] { this.m_transform.position, this.m_transform.rotation.eulerAngles });
    }

    protected virtual void PredictMovement()
    {
        // Extrapolates along the received velocity: at 100 units/s, a ping of 100 and
        // PredictPosition 0.0015, the target moves 15 units ahead.
        this.m_wantedPosition += (this.m_networkVelocity * PhotonNetwork.GetPing()) * this.PredictPosition;
    }

    [RPC]
    protected void SendTransformData(Quaternion _rotation, Vector3 _position, Vector3 _velocity)
    {
        // Only sets targets; Update on non-authoritative peers then eases toward them over the
        // following frames.
        this.m_wantedPosition = _position;
        this.m_wantedRotation = _rotation;
        this.m_networkVelocity = _velocity;
        if (this.PredictPosition != 0f)
        {
            this.PredictMovement();
        }
    }

    [RPC]
    protected void SendRotation(Quaternion _rotation)
    {
        this.m_transform.rotation = _rotation;
    }

    [RPC]
    public virtual void SendTeleport(Vector3 _position, Vector3 _rotation)
    {
        Debug.Log("Received teleport info");
        this.m_receivedTeleportPos = true;
        // Setting both the transform and the wanted pose stops UpdateSmoothMove and the rotation
        // lerp from pulling the object back to its old target.
        this.m_wantedPosition = this.m_transform.position = _position;
        this.m_wantedRotation = this.m_transform.rotation = Quaternion.Euler(_rotation);
    }

    [RPC]
    protected void AdjustPosition(Vector3 _position)
    {
        this.m_transform.position = _position;
    }

    public void ResetSendTimer()
    {
        this.m_sendTimer = this.SendTime;
    }

    public Vector3 GetVelocityVector()
    {
        // The offset from the current position to the network target, not a rigidbody velocity.
        return (this.m_wantedPosition - this.m_transform.position);
    }

    public Vector3 LocalRotationDelta
    {
        get
        {
            return this.m_rotationDelta;
        }
    }

    public virtual Vector3 GetAngularVelocity()
    {
        return this.m_transform.InverseTransformDirection(this.rigidbody.angularVelocity);
    }

    public Vector3 GetLocalVelocity()
    {
        return this.m_transform.InverseTransformDirection(this.m_networkVelocity);
    }

    public float CurrentSpeed
    {
        get
        {
            return this.m_currentSpeed;
        }
        set
        {
            this.m_currentSpeed = value;
        }
    }

    public Vector3 GetWorldVelocity()
    {
        return this.m_networkVelocity;
    }

    public bool TheOwnerHasBeenInitialized
    {
        get
        {
            return this.m_ownerHasBeenInitialized;
        }
    }

    public virtual bool IsLocalPlayer
    {
        get
        {
            // False until m_ownerHasBeenInitialized is set; until then FixedUpdate skips the
            // terrain check, and owner-driven movement does not run.
            return (this.m_ownerHasBeenInitialized && (PhotonNetwork.player == this.TheOwner));
        }
    }

    public bool IsTeleporting
    {
        get
        {
            return this.m_inTeleportation;
        }
        set
        {
            this.m_inTeleportation = value;
        }
    }

    public bool HasReceivedTeleportPos
    {
        get
        {
            return this.m_receivedTeleportPos;
        }
        set
        {
            this.m_receivedTeleportPos = value;
        }
    }
}
