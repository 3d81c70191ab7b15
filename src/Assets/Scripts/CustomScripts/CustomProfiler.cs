/*
 * Sums wall-clock milliseconds between static Begin/End pairs and shows the total in this object's
 * GUIText every UpdateTime seconds.
 */
using System;
using UnityEngine;


public class CustomProfiler : MonoBehaviour 
{
    float m_updateTimer = 0;
	public float UpdateTime = 0.5f;
	
	static float m_beginTime;
	static float m_totalTime;
	
    void Start()
    {
        DontDestroyOnLoad(this);
    }

    void Update() 
	{
		m_updateTimer += Time.deltaTime;
		if (m_updateTimer >= UpdateTime)
		{
	        m_updateTimer -= UpdateTime;
	        this.guiText.text = m_totalTime.ToString("0.0000");
		}
		
		// Cleared every frame after display, so the shown figure covers only calls made since the
		// previous Update.
		m_totalTime = 0;
    }

    public static void Begin()
    {
        m_beginTime = (float)DateTime.Now.TimeOfDay.TotalMilliseconds;
    }

    public static void End()
    {
        m_totalTime += (float)DateTime.Now.TimeOfDay.TotalMilliseconds - m_beginTime;
    }
}
