/*
 * A text-input window that opens with a preset string, focuses its input field and, on accept,
 * sends the entered text to EventReceiver's FunctionName before hiding. When flagged as the
 * general message box it registers itself in Global at Awake. It hides itself at Start unless Show
 * has already run.
 */
using UnityEngine;

public class TextBoxWindow : UIWindow
{
    protected GUIText3DContainer m_textInput;
    public bool IsGeneralMessageBox;
    private bool m_shown;

    protected void Awake()
    {
        // The window must have an Input/Label child carrying a GUIText3DContainer.
        m_textInput = transform.Find("Input/Label").GetComponent<GUIText3DContainer>();
        if (IsGeneralMessageBox)
        {
            Global.MessageTextBox = this;
        }        
    }

	// Use this for initialization
	void Start ()
	{
        // A Show that runs before Start sets m_shown, so this hide does not undo it.
        if (!m_shown)
            Hide();
	}
	
	// Update is called once per frame
	protected void Update () 
    {
	
	}

    public override void Show()
    {
        // With no argument the input opens holding "New Ship".
        Show("New Ship");
    }

    public void Show( string _textContent )
    {              
        m_textInput.SetValue(_textContent, false );
        m_textInput.Focus();
        base.Show();
        m_shown = true;
    }

    protected virtual void AcceptButtonPressed()
    {
        if (EventReceiver)
            EventReceiver.SendMessage(FunctionName, m_textInput.GetValue(), SendMessageOptions.DontRequireReceiver);

        Hide();
    }

    protected virtual void CancelButtonPressed()
    {        
        Hide();

    }   
}
