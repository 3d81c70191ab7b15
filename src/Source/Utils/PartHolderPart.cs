/*
 * Base for direct children of a PartHolder; subclasses override InitPart, which the holder's
 * broadcast calls to redraw.
 */
using UnityEngine;

public class PartHolderPart : MonoBehaviour 
{
	#region Member Variables

	protected PartHolder		m_partHolder;

	#endregion

	protected virtual void Awake()
	{
		m_partHolder = transform.parent.GetComponent<PartHolder>();
	}

	void Update()
	{

	}

	#region Action Functions

	protected virtual void InitPart()
	{

	}

	#endregion
}
