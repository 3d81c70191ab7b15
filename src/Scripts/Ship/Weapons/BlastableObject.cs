/*
 * Applies weapon effects to the valid targets inside a sphere. Activate shows the optional FX at
 * the point and runs ExecuteBlast once. ExecuteBlast gathers colliders with a physics overlap and
 * filters them by name, tag, team, type and line of sight. It then hands each target once to
 * AffectTarget, which uses either this object's child effects or the parent weapon's.
 * m_alreadyHitTargets lives only for one ExecuteBlast call.
 */
using UnityEngine;
using System.Collections.Generic;

public class Blast : MonoBehaviour
{
	public float Radius;
	public bool Enemies, Allies, Ships, Parts, Miscs, Passthrough, UseParentWeaponEffect;
	public bool BlastWorld = true;

	protected FiringSystem m_parentWeapon;
	protected WeaponEffect[] m_effectList;
	public Transform BlastFX;
	protected GraphicFX m_blastFX;
	public bool EffectDoneByBoth = false;

	/// <summary>
	/// Equals 8. ValidTarget uses it to strip the prefix from numbered part collider names.
	/// </summary>
	private int COLLIDER_STRING_LENGTH = "collider".Length;
	protected List<TargetableObject> m_alreadyHitTargets = new List<TargetableObject>();

	protected Vector3 m_debugBlastFXPos;
	protected float m_debugColliderTimer;

	protected void Awake()
	{
		// SetParentWeapon iterates this list, so it needs Awake to have run first.
		m_effectList = GetComponentsInChildren<WeaponEffect>();
		if(BlastFX)
		{
			m_blastFX = ((Transform)Instantiate(BlastFX)).GetComponent<GraphicFX>();
			m_blastFX.name = "Blast FX";
			// With BlastWorld, the FX is parented to the scene object named FXWorld, so it does
			// not move with this transform.
			m_blastFX.transform.parent = BlastWorld ? GameObject.Find("FXWorld").transform : transform;
			m_blastFX.transform.localPosition = Vector3.zero;
			m_blastFX.transform.localRotation = Quaternion.identity;
		}
	}

	protected void Start()
	{

	}

	private void Update()
	{
		if(m_debugColliderTimer > 0)
		{
			m_debugColliderTimer -= Time.deltaTime;
		}
	}

	private bool ValidTeam(int _shooterID, TargetableObject _target)
	{
		bool validEnemy = true, validAlly = true;
		// A shooter ID of -1 leaves both team checks true, so any team passes.
		if(_shooterID != -1)
		{
			validEnemy = Enemies && _target && _target.ServerTeam != ConnectedShipList.GetTargetableObjectFromID(_shooterID).ServerTeam;
			validAlly = Allies && _target && _target.ServerTeam == ConnectedShipList.GetTargetableObjectFromID(_shooterID).ServerTeam;
		}
		bool validType = false;
		if((_target is ShipTargetableObject) && !(_target is DecoyTargetableObject) && Ships)
		{
			validType = true;
		}
		else if(_target is CarrierPartTargetableObject && Parts)
		{
			validType = true;
		}
		else if(Miscs)
		{
			validType = true;
		}

		return (validEnemy || validAlly) && validType;
	}

	private bool ValidTarget(int _shooterID, Vector3 _blastOrigin, TargetableObject _target, Collider _collider)
	{
		bool validTeam = ValidTeam(_shooterID, _target);
		bool validLoS = false;
		if(!Passthrough && validTeam)
		{
			int    newColliderNumber = 0;
			if(_target is CarrierPartTargetableObject)
			{
				// For example, a collider named "Collider3" parses to 3 and gives index 2;
				// MainCollider gives 0.
				newColliderNumber = _collider.name != "MainCollider" ? int.Parse(_collider.name.Substring(COLLIDER_STRING_LENGTH, _collider.name.Length - COLLIDER_STRING_LENGTH)) - 1: 0;		
			}

			float distanceBetween = ((_blastOrigin - _collider.transform.position)).sqrMagnitude;
			// Within a squared distance of 7, about 2.6 units, line of sight counts as clear
			// without calling ClearView.
			if(distanceBetween <= 7 || WeaponLockingSystem.ClearView(_blastOrigin, _collider.transform.position, _target, newColliderNumber))
			{
				validLoS = true;
			}
		}

		return validTeam && (Passthrough || validLoS);
	}

	protected virtual void AffectTarget(TargetableObject _target)
	{
		if(!UseParentWeaponEffect || m_parentWeapon != null)
		{
			foreach(WeaponEffect curEffect in UseParentWeaponEffect ? m_parentWeapon.EffectList : m_effectList)
			{
				curEffect.Affect(_target, 0);
			}
		}
		else
		{
			Debug.LogError("Should use parent weapon effects, but no parent weapon specified");
		}
		m_alreadyHitTargets.Add(_target);
	}

	protected void ExecuteBlast(int _ownerTargetID, Vector3 _position)
	{
		// Only the master client applies effects, unless EffectDoneByBoth lets every client do so.
		if(PhotonNetwork.isMasterClient || EffectDoneByBoth)
		{
			Collider[] hitColliders = Physics.OverlapSphere(_position, Radius, ConnectedShipList.IgnoreProjectileLayerMask);
			foreach(Collider curCols in hitColliders)
			{
				if(curCols.name.Contains("Collider"))
				{
					if(curCols.collider.tag == "Ship" || curCols.collider.tag == "CarrierPart")
					{
						TargetableObject newTarget = null;
						newTarget = curCols.RetreiveTargetObjFromCollider();
						if(!m_alreadyHitTargets.Contains(newTarget) && newTarget)
						{
							// && binds before ||, so a target named Hull needs only the team
							// check, while other targets go through ValidTarget.
							if(newTarget.Name == "Hull"  && ValidTeam(_ownerTargetID, newTarget) || ValidTarget(_ownerTargetID, _position, newTarget, curCols))
							{
								AffectTarget(newTarget);
							}
						}
					}
				}
			}
			// Clearing the list lets the next call, such as a BlastContinuous pulse, hit the same
			// targets again.
			m_alreadyHitTargets.Clear();
		}
	}


	public WeaponEffect[] EffectList
	{
		get
		{
			return m_effectList;
		}
		set
		{
			m_effectList = value;
		}
	}

	public void SetParentWeapon(FiringSystem _parent, bool _useParentWeaponEffects)
	{
		m_parentWeapon = _parent;
		UseParentWeaponEffect = _useParentWeaponEffects;

		if(!_useParentWeaponEffects)
		{
			for(int i = 0; i < m_effectList.Length ; i++)
			{
				m_effectList[i].SyncStats(_parent.WeaponMount.OwnerStats);
				m_effectList[i].SetMount(_parent.WeaponMount);
			}
		}
	}


	public virtual void Activate(int _ownerTargetID, Vector3 _position)
	{
		m_debugBlastFXPos = _position;
		if(m_blastFX)
		{
			m_blastFX.transform.position = m_debugBlastFXPos;
			m_blastFX.SetActive(true);
		}
		// Keeps the OnDrawGizmos sphere visible for one second, counted down in Update.
		m_debugColliderTimer = 1f;
		ExecuteBlast(_ownerTargetID, _position);
	}

	public virtual void Stop()
	{
	}

	private void OnDrawGizmos()
	{
		if(m_debugColliderTimer > 0)
		{
			Gizmos.DrawWireSphere(m_debugBlastFXPos, Radius);
		}
	}
}
