/*
 * Types out a TextMesh: its text is captured at Start and cleared, then shown one character at a
 * time as FXSystem progress advances, starting again from empty at each cycle start.
 */
using UnityEngine;

public class FXSystemText : FXSystem
{
    public TextMesh Text;
    public float CharTime = 0.1f;

    private string m_baseText;

    private int m_currentChar;

    protected void Start()
    {
        base.Start();
        if (Text != null)
        {
            m_baseText = Text.text;
            Text.text = string.Empty;
        }

    }

    protected override void StartFX(bool _loop)
    {
        base.StartFX (_loop);
        m_currentChar = 0;
        if (Text != null && m_baseText != null)
        {
            Text.text = string.Empty;
        }
        
    }

    protected override void Evaluate(float _lerp, bool _reset)
    {
        base.Evaluate (_lerp, _reset);
        // At most one character is added per Evaluate; character n appears once _lerp times
        // Duration exceeds CharTime times n, so with CharTime 0.1 and Duration 1 the third
        // character follows lerp 0.2. The m_baseText check covers the Evaluate that base.Start
        // runs before the text is captured.
        if (Text != null && m_baseText != null && m_currentChar < m_baseText.Length && _lerp * Duration > CharTime * m_currentChar)
        {
            Text.text += m_baseText.Substring(m_currentChar, 1);
            m_currentChar++;
        }
    }
}
