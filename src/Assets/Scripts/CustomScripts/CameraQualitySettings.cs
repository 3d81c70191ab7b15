/*
 * Ties the optional post effects on this camera to the current quality level. Levels 0 and 1 turn
 * bloom and antialiasing off, level 2 enables only bloom, and levels 3 to 5 enable both, with
 * higher edge sharpness at 5. A once-per-second poll reapplies this when the level changes.
 */
using UnityEngine;

public class CameraQualitySettings : MonoBehaviour {

	int m_quality;
	float m_qualityTimer;

	private Bloom m_bloom;
	private AntialiasingAsPostEffect m_antiAlias;
	private NoiseEffect m_noise;


	// Use this for initialization
	void Awake () {
		m_bloom = this.GetComponent<Bloom>();
		m_antiAlias = this.GetComponent<AntialiasingAsPostEffect>();
		m_noise = this.GetComponent<NoiseEffect>();

		InitQuality();

		// Only layer 23 gets a cull distance (600); the zeroed entries leave every other layer on
		// the camera's far clip plane.
		float[] dist = new float[32];
		dist[23] = 600;
		camera.layerCullDistances = dist;
	
	}
	void InitQuality()
	{
		m_quality = QualitySettings.GetQualityLevel();

		switch (m_quality) 
		{
			case(0): 
				if (m_bloom) m_bloom.enabled =false;
				if (m_antiAlias) m_antiAlias.enabled = false;
				break;

			case(1): 
				if (m_bloom) m_bloom.enabled =false;
				if (m_antiAlias) m_antiAlias.enabled = false;
				break;

			case(2): 
				if (m_bloom) m_bloom.enabled =true;
				if (m_antiAlias) m_antiAlias.enabled = false;
				break;

			case(3): 
				if (m_bloom) m_bloom.enabled =true;
				if (m_antiAlias)
				{
					m_antiAlias.enabled = true;
					m_antiAlias.edgeSharpness = 2;
				}
				break;

			case(4): 
				if (m_bloom) m_bloom.enabled =true;
				if (m_antiAlias)
				{
					m_antiAlias.enabled = true;
					m_antiAlias.edgeSharpness = 2;
				}
				break;

			case(5): 
				if (m_bloom) m_bloom.enabled =true;
				if (m_antiAlias)
				{
					m_antiAlias.enabled = true;
					m_antiAlias.edgeSharpness = 3;
				}
				break;

			}



	}

	void Update()
	{
		m_qualityTimer += Time.deltaTime;
		if (m_qualityTimer >= 1)
		{
			// Subtracting 1 rather than resetting keeps the leftover time, so the check stays
			// close to once per second.
			m_qualityTimer -= 1;

			if (m_quality != QualitySettings.GetQualityLevel())
			{
				InitQuality();
			}
		}
	}



}
