/*
 * Blends from one camera to another by drawing the second camera's render texture over the screen
 * with rising alpha, then switching the second camera to render directly and hiding the overlay.
 */
using UnityEngine;
using System.Collections;

public class CrossFade : MonoBehaviour {
    public static CrossFade Fade;

    public GUITexture TargetTex;
    Camera m_camera1;
    Camera m_camera2;
    float m_fadeTime;
    RenderTexture m_renderTex;
    float m_alpha;

    void Awake()
    {
        Fade = this;
        
        m_renderTex = new RenderTexture(Screen.width, Screen.height, 24);
        TargetTex.texture = m_renderTex;
    }

    void Update()
    {
        // Copying the alpha takes one frame, and the overlay is hidden only on a later frame, once
        // it already shows zero.
        if (TargetTex.color.a != m_alpha)
        {
            TargetTex.color = new Color(TargetTex.color.r, TargetTex.color.g, TargetTex.color.b, m_alpha);
        }
        else if (m_alpha == 0f)
        {
            TargetTex.gameObject.SetActive(false);
        }
    }

    public void StartFade(Camera _cam1, Camera _cam2, float _fadeTime)
    {
        m_camera1 = _cam1;
        m_camera2 = _cam2;
        m_fadeTime = _fadeTime;
        TargetTex.gameObject.SetActive(true);
        m_camera1.gameObject.SetActive(true);
        m_camera1.targetTexture = null;
        m_camera2.gameObject.SetActive(true);
        m_camera2.targetTexture = m_renderTex;
        // Starting above zero keeps Update from hiding the overlay before the fade begins.
        m_alpha = 0.01f;
        StartCoroutine("FadeRoutine");
    }

    IEnumerator FadeRoutine()
    {
        // For example, a 2-second fade adds 0.5 alpha per second of frame time.
        float rate = 1f / m_fadeTime;
        while (m_alpha < 1f)
        {
            m_alpha += Time.deltaTime * rate;
            yield return null;
        }
        m_camera1.gameObject.SetActive(false);
        m_camera2.targetTexture = null;
        m_alpha = 0f;
    }
}
