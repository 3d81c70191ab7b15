/*
 * Reads six registration fields from GUIText3DContainer children at fixed paths and stops with a
 * message if any is empty. ValidateUser then checks that the password confirmation matches and the
 * email fits PATTERN before DatabaseManager.RegisterUser is called. m_message carries the latest
 * outcome between these steps and is shown in Global.MessageBox.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class RegisterMenu : MonoBehaviour 
{
    private const string PATTERN = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$";

    /// <summary>
    /// Program links
    /// </summary>
    public Transform RegisterElements;

    private GUIText3DContainer m_userNameField;
    private GUIText3DContainer m_passwordField;
    private GUIText3DContainer m_confirmPasswordField;
    private GUIText3DContainer m_lastNameField;
    private GUIText3DContainer m_firstNameField;
    private GUIText3DContainer m_emailField;
    /// <summary>
    /// Each step overwrites this field with its own outcome, and it is not reset between
    /// registration attempts.
    /// </summary>
    private string m_message = string.Empty;

    void Start () 
    {
        m_userNameField = RegisterElements.Find("Fields/1UserName/Textfield").GetComponent<GUIText3DContainer>();
        m_passwordField = RegisterElements.Find("Fields/2Password/Textfield").GetComponent<GUIText3DContainer>();
        m_confirmPasswordField = RegisterElements.Find("Fields/3ConfirmPass/Textfield").GetComponent<GUIText3DContainer>();
        m_lastNameField = RegisterElements.Find("Fields/4LastName/Textfield").GetComponent<GUIText3DContainer>();
        m_firstNameField = RegisterElements.Find("Fields/5FirstName/Textfield").GetComponent<GUIText3DContainer>();
        m_emailField = RegisterElements.Find("Fields/6Email/Textfield").GetComponent<GUIText3DContainer>();
	}
    
	void Update () 
    {
	}


    #region Button Functions
    private bool ValidateUser(string _user, string _password, string _confirmPassword, string _lastName, string _firstName, string _email)
    {
        bool _validationPassed = false;
        bool _passwordOk = false;

        // If both checks fail, the email message assigned later replaces the password message.
        if (_password == _confirmPassword)
            _passwordOk = true;
        else
            m_message = "Your confirmed password is not the same as your password.";
        
        bool _emailOk = false;
        System.Text.RegularExpressions.Match match = Regex.Match(_email, PATTERN, RegexOptions.IgnoreCase);
        if (match.Success)
            _emailOk = true;
        else
            m_message = "Your email is not valid";

        // ValidateUser shows the message box itself, and OnRegisterUser shows m_message again
        // afterwards.
        Global.MessageBox.Show(m_message);

        if (_passwordOk && _emailOk)
            _validationPassed = true;
        return _validationPassed;
    }

    private void OnRegisterUser()
    {
        Debug.Log("Register User");
        string _userString = m_userNameField.GetValue();
        string _passwordString = m_passwordField.GetValue();
        string _confirmPasswordString = m_confirmPasswordField.GetValue();
        string _lastNameString = m_lastNameField.GetValue(); ;
        string _firstNameString = m_firstNameField.GetValue(); ;
        string _emailString = m_emailField.GetValue();
        

        // Only empty strings count as missing, so a field holding spaces passes.
        bool _userFieldOk = _userString.Length > 0;
        bool _passFiedlOk = _passwordString.Length > 0;
        bool _confirmPassFieldOk = _confirmPasswordString.Length > 0;
        bool _lastNameFieldOk = _lastNameString.Length > 0;
        bool _firstNameFieldOk = _firstNameString.Length > 0;
        bool _emailFieldOk = _emailString.Length > 0;

        

        if (_userFieldOk && _passFiedlOk && _confirmPassFieldOk && _lastNameFieldOk && _firstNameFieldOk && _emailFieldOk)
        {
            // On success, the string returned by RegisterUser becomes the message shown below.
            if (ValidateUser(_userString, _passwordString,_confirmPasswordString, _lastNameString, _firstNameString, _emailString))
            {
                //Try to register user
                m_message = DatabaseManager.RegisterUser(_userString, _passwordString, _confirmPasswordString, _lastNameString, _firstNameString, _emailString);
            }
            
        }
        else
            m_message = ("One or more fields are left empty.");

        Global.MessageBox.Show(m_message);
    }
    #endregion
}
