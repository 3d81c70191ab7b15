using UnityEngine;
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;


[Serializable]
public class ForceStack
{
	public int SourceID;
	public Vector3 Force;
	public float Timer;

	public ForceStack(Vector3 _force, float _time)
	{
		Force = _force;
		Timer = _time;
	}

	public void Update()
	{
		Timer -= Time.deltaTime;
	}

	public bool HasEnded
	{
		get
		{
			return Timer <= 0.0f;
		}
	}
}

// Central class for managing external forces that affect a physic object that wasn't created by this physicObj.
public class CumulativeForce : MonoBehaviour
{
	private static int m_nextSourceID = 0;

	private MovableObject m_movObj;
	private Vector3 m_totalForce;
	private List<ForceStack> m_stacks = new List<ForceStack>();



	private void Awake()
	{
		m_movObj = GetComponent<MovableObject>();

		if (rigidbody == null)
		{
			throw new Exception("There is no rigid body attached to the object " + gameObject.ToString());
		}
	}

	void Update()
	{
		if (IsLocalPlayer)
		{
			UpdateCumulativeForce();

			if (m_totalForce != Vector3.zero)
			{
				rigidbody.AddForce(m_totalForce);
			}
		}
	}

	private void UpdateCumulativeForce()
	{
		// Base vector
		m_totalForce = Vector3.zero;

		// We walk through the stacks
		for (int i = 0; i < m_stacks.Count; ++i)
		{
			// Apply force
			m_totalForce += m_stacks[i].Force;

			UpdateStack(i);
		}
	}

	void UpdateStack(int _id)
	{
		if (!m_stacks[_id].HasEnded)
		{
			// Update calculation
			m_stacks[_id].Update();
		}
		else
		{
			// End stack
			m_stacks.RemoveAt(_id);
		}
	}

	// The backup value is to handle all the cases where the force sender might not know the source ID in order to update it.
	// (like for immediate effects such as collisions).
	// In those cases, a new one is created with an identical time to the one created by the backup.
	// At least, they will always be replaced by the "permanent" one.
	// This will obviously not work if you have 10000 effects applied over 30 seconds...
	public int AddStack(int _id, Vector3 _force, float _time)
	{
		int id = _id;
		bool foundIt = false;

		if (id != -1)
		{
			// We browse the stacks until we find the one with the same ID.
			for (int i = 0; i < m_stacks.Count && !foundIt; ++i)
			{
				if (m_stacks[i].SourceID == id)
				{
					m_stacks[i].Force = _force;

					if (m_stacks[i].Timer < _time)
					{
						m_stacks[i].Timer = _time;
					}

					foundIt = true;
				}
			}
		}
		else
		{
			id = GetNextSourceID;
		}

		if (!foundIt)
		{
			ForceStack newStack = new ForceStack(_force, _time);
			newStack.SourceID = id;
			m_stacks.Add(newStack);
		}

		return id;
	}

	public static int GetNextSourceID
	{
		get
		{
			return m_nextSourceID++;
		}
	}

	void OnDrawGizmos()
	{
		if (m_totalForce != Vector3.zero)
		{
			Gizmos.DrawLine(transform.position, transform.position + m_totalForce);
		}
	}

	public bool IsLocalPlayer
	{
		get
		{
			return m_movObj != null ? m_movObj.IsLocalPlayer : true;
		}
	}
}
