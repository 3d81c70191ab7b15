using UnityEngine;

// One lock crosshair of a weapon (TargetingDisplay places it on the target of its lock slot and hides it when the slot
// is empty). While the slot's target is being locked the crosshair closes in on it and turns; once the lock is ready
// it holds still in the lock colour, wing weapons in their own.
public class LockingCrosshair : MonoBehaviour
{
	public Color LockingColor = Color.yellow;
	public Color LockedColor = Color.red;
	public Color WingLockedColor = Color.magenta;
	public float LockingScale = 2.5f;
	public float LockingSpin = 180f;

	private WeaponLockingSystem m_lockingSystem;
	private int m_slot;
	private bool m_isWingCrosshair;
	private Vector3 m_baseScale = Vector3.one;
	private UIWidget[] m_widgets = new UIWidget[0];

	public void SetLockingSystem(WeaponLockingSystem _lockingSystem, int _slot)
	{
		m_lockingSystem = _lockingSystem;
		m_slot = _slot;
		m_baseScale = transform.localScale;
		m_widgets = GetComponentsInChildren<UIWidget>(true);
	}

	void Update()
	{
		if (m_lockingSystem == null)
		{
			return;
		}

		TargetWeaponLockElement[] lockedTargets = m_lockingSystem.LockedTargets;
		if (lockedTargets == null || m_slot >= lockedTargets.Length || lockedTargets[m_slot] == null || lockedTargets[m_slot].Target == null)
		{
			return;
		}

		float progress = lockedTargets[m_slot].IsReady ? 1f : LockProgress();

		transform.localScale = m_baseScale * Mathf.Lerp(LockingScale, 1f, progress);

		if (progress < 1f)
		{
			transform.Rotate(new Vector3(0f, 0f, LockingSpin * Time.deltaTime));
			SetColor(LockingColor);
		}
		else
		{
			transform.localRotation = Quaternion.identity;
			SetColor(m_isWingCrosshair ? WingLockedColor : LockedColor);
		}
	}

	// Part of the locking time the slot's target has spent in the sights
	private float LockProgress()
	{
		float lockingTime = m_lockingSystem.DelayBetweenLocks;
		if (lockingTime <= 0f)
		{
			return 1f;
		}
		return Mathf.Clamp01(m_lockingSystem.GetLockedTargetTime(m_slot) / lockingTime);
	}

	private void SetColor(Color _color)
	{
		for (int i = 0; i < m_widgets.Length; i++)
		{
			m_widgets[i].color = _color;
		}
	}

	public bool IsWingCrosshair
	{
		get { return m_isWingCrosshair; }
		set { m_isWingCrosshair = value; }
	}
}
