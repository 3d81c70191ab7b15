/*
 * Plays Source with a pitch taken from Pitches on hover, press or release, each enabled by its own
 * flag. Pitches are picked at random, or stepped in order and wrapped back to the first.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour {

    public bool OnHoverSound;
    public bool OnDown;
    public bool OnRelease;
    public bool IsRandom;
    public float[] Pitches = new float[] { 1.0f };
    public AudioSource Source;

    /// <summary>
    /// Starts at -1 so the first sequential play uses index 0.
    /// </summary>
    private int m_currentPitch = -1;

    void PlaySound()
    {
        // Sequential example with three pitches: indexes go 0, 1, 2, 0, 1 and so on.
        if (IsRandom) m_currentPitch = Random.Range(0, Pitches.Length);
        else if (m_currentPitch < Pitches.Length - 1) ++m_currentPitch;
        else m_currentPitch = 0;
        Source.pitch = Pitches[m_currentPitch];
        Source.Play();
    }

    void OnHover()
    {
        if (OnHoverSound)
            PlaySound();
    }

    void OnMouseDown()
    {
        if (OnDown)
            PlaySound();
    }

    void OnMouseUpAsButton()
    {
        if (OnRelease)
            PlaySound();
    }
}
