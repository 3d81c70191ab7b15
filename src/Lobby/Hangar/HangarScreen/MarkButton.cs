using System;
using UnityEngine;

//==============================================================
// Attached : mark buttons "MarkButtons/mk1".."mk4" of a PartMarks (or PartDetails)
// Description : When activated, sends MarkSelected(mark) to its parents, the mark being the number ending its name
//==============================================================
public class MarkButton : ButtonReaction
{
	private int m_mark;

	protected void Start()
	{
		base.Start();
		m_mark = int.Parse(name.Substring(2));
	}

	protected override void Activated(object _sender, EventArgs _e)
	{
		base.Activated(_sender, _e);

		for (Transform parent = transform.parent; parent != null; parent = parent.parent)
			parent.SendMessage("MarkSelected", m_mark, SendMessageOptions.DontRequireReceiver);
	}
}
