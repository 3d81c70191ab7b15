/*
 * Holds one active damage type with its remaining time and the dealer's id, written by ToString as
 * "type:timer" with two decimals (type -1 when none) and read back by Parse.
 */
using UnityEngine;

public class DTypeInstance
{
    public enum Params { Type, Timer }

    public DType Type;
    public bool Refreshed;
    public float Timer;
    public int Dealer = -1;

    public DTypeInstance()
    {
        this.Type = null;
        this.Timer = 0f;
    }

    public override string ToString()
    {
        return (((this.Type == null) ? -1 : (int) this.Type.Type) + ":" + this.Timer.ToString("0.00"));
    }

    public void Parse(string _str)
    {
        string[] strArray = _str.Split(new char[] { ':' });
        this.Type = DamageTypeManager.GetDamageType(int.Parse(strArray[0]));
        this.Timer = float.Parse(strArray[1]);
    }

    public void Update(float _multiplier)
    {
        if (this.Timer > 0f)
        {
            this.Timer -= Time.deltaTime * _multiplier;
        }
        else if (this.Timer < 0f)
        {
            // A timer that went below zero is clamped to zero and loses its dealer on the
            // following call, e.g. 0.05 minus 0.1 gives -0.05, then 0 on the next call.
            this.Dealer = -1;
            this.Timer = 0f;
        }
    }
}
