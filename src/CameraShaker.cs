using UnityEngine;

public class CameraShaker : MonoBehaviour {

	#region private

	// speed of cam movement
	private float m_speed;

	// subjective, amplitude = amount of shake
	private float m_amplitude;

	private bool m_fastShakeMode = false;
	private bool m_shaking;

	private float m_shakeCount;
	#endregion

	//used for lerping, start position desired camera pos, target is next
	private Vector3 m_startPos = Vector3.zero;
	private Vector3 m_offsetPos = Vector3.zero;
	private Vector3 m_targetPos = Vector3.zero;
	public Vector3 RealPosition;


	//used for lerping, start=last rotation, target = desired cam rotation
	//slerp for rotation
	private Quaternion m_startRot = Quaternion.identity;
	private Quaternion m_offsetRot = Quaternion.identity;
	private Quaternion m_targetRot = Quaternion.identity;
	public Quaternion RealRotation;

	private float m_lerp = 1; //when to end lerp

	public float SingleShakeSpeed = 1f;
	public float SingleShakeAmplitude = 0.01f;

	public float SlowShakeSpeed = 1.5f;
	public float SlowShakeAmplitude = 0.0005f;



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// Update offsets
		if(m_shaking)
		{
			if(m_shakeCount > 0 && m_lerp >= 1f)
			{
				m_shakeCount --;
				if(m_shakeCount <= 0)
					EndShake();
				else
					RandomShake();
			}
		}
		else if(m_lerp>=1)
		{
			if(!m_fastShakeMode)
				SlowShake();
			else
				FastShake(true);
		}

		if(m_lerp < 1)
			m_lerp += Time.deltaTime * m_speed;

		// Add Vector to real position
		m_offsetPos = Vector3.Lerp(m_startPos, m_targetPos, m_lerp);
		transform.localPosition = RealPosition + m_offsetPos;
		
		// Add rotation to real rotation
		m_offsetRot = Quaternion.Lerp(m_startRot, m_targetRot, m_lerp);
		transform.localRotation = RealRotation * m_offsetRot; // single multiplication for 3d rotations.. easy as this
	}

	public void ResetShakePositions()
	{
		RealPosition = Vector3.zero;
		m_startPos = Vector3.zero;
		m_offsetPos = Vector3.zero;
		m_targetPos = Vector3.zero;
	}

	private void EndShake()
	{
		NewShake(Vector3.zero, Quaternion.identity);
		m_shakeCount = 0;
		m_shaking = false;
	}

	private void RandomShake()
	{
		//move start pos to target
		//set new target
		//inside unit sphere randomplace a point, normalize it and multiply by amplitude... sets it from (0,0,0) to it's amplitude, good for shaking usage
		NewShake(Random.insideUnitSphere.normalized * m_amplitude, Quaternion.RotateTowards(Quaternion.identity, Random.rotation, m_amplitude * 50f));
	}

	private void NewShake(Vector3 _pos, Quaternion _rot)
	{
		m_startPos = m_targetPos;
		m_targetPos = _pos;

		m_startRot = m_targetRot;
		m_targetRot = _rot;

		m_lerp = 0;
	}

	// These shake methods are set to Start and Stop based on a fixed bool
	// Therefore, the main function is RandomShake()

	public void SlowShake()
	{
		m_amplitude = SlowShakeAmplitude;
		m_speed = SlowShakeSpeed;
		RandomShake();
	}

	public void FastShake(bool _start = true)
	{
		if(_start)
		{
			m_amplitude = 0.008f;
			m_speed = 100f;	
			RandomShake();
		}

		m_fastShakeMode = _start;
	}

	public void SingleShake()
	{
		m_shaking = true;
		m_shakeCount = 1;
		m_amplitude = SingleShakeAmplitude;
		m_speed = SingleShakeSpeed;
		RandomShake();
	}

	public void MultipleShake(float _amplitude, float _speed, int _count)
	{
		m_shaking = true;
		m_amplitude = _amplitude;
		m_speed = _speed;
		m_shakeCount = _count;
		RandomShake();
	}
}
