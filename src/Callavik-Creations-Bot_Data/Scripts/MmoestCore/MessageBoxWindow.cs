/*
 * Displays a message text in a window. The instance flagged IsGeneralMessageBox registers itself
 * as Global.MessageBox. It hides itself in Start unless Show(string) already ran, and accepting
 * sends FunctionName to EventReceiver before hiding.
 */
using UnityEngine;

public class MessageBoxWindow : UIWindow {

	public bool IsGeneralMessageBox;
	
	private UILabel m_message;
	
	/// <summary>
	/// Lets a Show call made before Start survive the hide in Start.
	/// </summary>
	private bool m_shown;
	
	private void Awake() 
	{
		m_message = transform.Find("Message").GetComponent<UILabel>();
		if(IsGeneralMessageBox)
		{
			Global.MessageBox = this;
		}
	}
	
	private void Start() 
	{
		if (!m_shown)
		{
			Hide();
		}
	}

	public void Show(string _message)
	{
		m_message.text = _message;
		Show();
		m_shown = true;
	}

	public override void Hide ()
	{
		base.Hide ();
		m_shown = false;
	}

	protected virtual void AcceptButtonPressed()
	{
		if (EventReceiver)
		{
			EventReceiver.SendMessage(FunctionName, SendMessageOptions.DontRequireReceiver);
		}
		Hide();
	}

	protected virtual void CancelButtonPressed()
	{
		Hide();
	}
}
