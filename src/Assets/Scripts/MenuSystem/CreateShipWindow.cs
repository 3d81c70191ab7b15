using System;
using System.Reflection;
using UnityEngine;

//==============================================================
// Attached : "04_CreateShipWindow" of the hangar
// Description : Asks the name ("New Ship" by default) and the species of a new ship, and on accept
//               calls EventReceiver.FunctionName(int specieIndex, string shipName) (Hangar.OnCreateNewShipAccept)
//==============================================================
public class CreateShipWindow : TextBoxWindow
{
	private UIPopupList m_speciesList;

	private void Awake()
	{
		base.Awake();
		m_speciesList = GetComponentInChildren<UIPopupList>();
	}

	protected override void AcceptButtonPressed()
	{
		if (EventReceiver)
		{
			object[] parameters = new object[] { m_speciesList.GetSelectedIndex(), m_textInput.GetValue() };
			Type[] parameterTypes = new Type[] { typeof(int), typeof(string) };

			foreach (MonoBehaviour receiver in EventReceiver.transform.GetComponents<MonoBehaviour>())
			{
				MethodInfo method = receiver.GetType().GetMethod(FunctionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameterTypes, null);
				if (method != null)
					method.Invoke(receiver, parameters);
			}
		}

		Hide();
	}
}
