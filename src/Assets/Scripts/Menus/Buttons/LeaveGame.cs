/*
 * A button whose click tells the global game status manager to leave the match.
 */
using UnityEngine;

public class LeaveGame : UIButtonClickEvent
{     
    protected override void OnClick()
    {
		Global.LocalGameStatusManager.LeaveMatch();
    }
}
