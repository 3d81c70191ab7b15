/*
 * A button click that first runs the base message send, then activates each listed ButtonReaction
 * in array order.
 */
using UnityEngine;

public class RemoteReaction : UIButtonClickEvent
{
    public ButtonReaction[] Reactions;
   
    protected override void OnClick()
    {
        base.OnClick();

        if (Reactions!=null)
        {
            for (int i=0;i<Reactions.Length;i++)
                Reactions[i].Activate();
        }
    }
   
}
