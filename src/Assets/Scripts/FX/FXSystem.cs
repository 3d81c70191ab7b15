/*
 * Plays a timed effect on its own object, where a progress value from 0 to 1 over Duration seconds
 * drives optional texture scrolling, material color, and position, rotation and scale blends. It
 * supports a start delay, looping, and passing playback to child FXSystems. Play marks the effect
 * as wanted and starts it at once or after StartDelay. Update counts the life timer down, restarts
 * the effect if it loops and is still wanted, and deactivates the object once idle when
 * InactiveWhenNotPlaying is set. Stop only clears the wanted flag, so a running cycle finishes but
 * does not loop. World effects are reparented under the FXWorld object at Start and moved to their
 * original parent's position at each non-loop start.
 */
using UnityEngine;

public class FXSystem : MonoBehaviour
{
    public float Duration = 1;
    /// <summary>
    /// Seconds left in the current cycle; IsPlaying is true while this is above zero.
    /// </summary>
    private float m_lifeTimer = 0;
    /// <summary>
    /// Progress from 0 to 1; with Duration 2 and 0.5 seconds left it is 0.75.
    /// </summary>
    private float m_lifeLerp = 0;

    public bool PlayOnEnable = true;
    /// <summary>
    /// Whether the effect is wanted: set by Play, cleared by Stop or when a non-looping cycle ends,
    /// and checked before looping or running the start delay.
    /// </summary>
    bool ShouldBePlaying = false;

    public bool LifeLerpCurveEnabled = false;
    public AnimationCurve LifeLerpCurve;

    public bool Loop;
    public float StartDelay;
    private float m_startDelayTimer;

    public bool World;
    private Transform m_originalParent;

    public bool PlayChildrenDefault = true;

    public bool InactiveWhenNotPlaying = true;

    public bool ScrollOverLifetime = false;
    public string[] ScrollTextures = new string[1] { "_MainTex" };
    public Vector2[] Scroll = new Vector2[1] { Vector2.up };
    public bool ScrollContinuous = false;

    public bool ColorOverLifetime = false;
    public string ColorName = "_TintColor";
    public Gradient ColorGradient;

    public bool TransformOverLifetime = false;

    public bool PosEnabled = false;
    public Vector3 TargetPosition;
    private Vector3 m_basePosition;

    public bool RotEnabled = false;
    public Vector3 TargetRotation;
    private Vector3 m_baseRotation;
    public bool RotContinuous = false;

    public bool ScaleEnabled = false;
    public AnimationCurve TargetScaleX;
    public AnimationCurve TargetScaleY;
    public AnimationCurve TargetScaleZ;
    private Vector3 m_baseScale;
    public bool ScaleContinuous = false;
    public bool ResetScale = true;
    public float TargetScaleMultiplier = 1;

    /// <summary>
    /// GetComponentsInChildren also returns this object's own component, hence the fX != this
    /// checks.
    /// </summary>
    FXSystem[] m_childFXSystems;
    bool m_affectChildren;

    void Awake()
    {
        SetBase();
        m_originalParent = transform.parent;
    }

	// Use this for initialization
	protected void Start ()
    {
        m_childFXSystems = GetComponentsInChildren<FXSystem>();
        SetBase();
        // Captured before any reparenting, so StartFX can return the effect to the emitter's
        // position.
        m_originalParent = transform.parent;
        if(World)
        {
            transform.parent = GameObject.Find("FXWorld").transform;
        }
        Evaluate(0, true);
	}

    void Update()
    {
        if (IsPlaying)
        {
            m_lifeTimer -= Time.deltaTime;
            m_lifeLerp = 1 - m_lifeTimer / Duration;
            if (m_lifeTimer <= 0)
            {
                m_lifeTimer = 0;
                // A looping effect restarts only while it is still wanted.
                if (Loop && ShouldBePlaying)
                {
                    StartFX(true);
                }
                else
                {
                    ShouldBePlaying = false;
                }
            }
            float lerp = m_lifeLerp;
            if (LifeLerpCurveEnabled)
            {
                // The curve remaps the progress passed to Evaluate, but the scale curves still
                // sample the raw m_lifeLerp.
                lerp = LifeLerpCurve.Evaluate(m_lifeLerp);
            }
            Evaluate(lerp, false);
        }
        else if (ShouldBePlaying)
        {
            // With StartDelay zero, Play has already started the effect, so nothing waits here.
            if (StartDelay > 0)
            {
                m_startDelayTimer -= Time.deltaTime;
                if (m_startDelayTimer <= 0)
                {
                    StartFX(false);
                }
            }
        }
        else if(InactiveWhenNotPlaying && gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

    private void SetBase()
    {
        m_basePosition = transform.localPosition;
        m_baseRotation = transform.localRotation.eulerAngles;
        m_baseScale = transform.localScale;
    }

    public void Play(bool _affectChildren)
    {
        m_affectChildren = _affectChildren;

        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        ShouldBePlaying = true;
        if (StartDelay == 0)
        {
            StartFX(false);
        }
        else
        {
            m_startDelayTimer = StartDelay;
        }
        // Visuals reset to their start state even when the start is delayed.
        Evaluate(0,true);
    }

    public void Stop(bool _affectChildren)
    {
        // A running cycle is not cut short; it ends when the timer reaches zero and does not loop.
        ShouldBePlaying = false;

        if (_affectChildren && m_childFXSystems != null && m_childFXSystems.Length > 0)
        {
            foreach (FXSystem fX in m_childFXSystems)
            {
                if (fX != this)
                {
                    fX.Stop(_affectChildren);
                }
            }
        }

    }

    protected virtual void StartFX(bool _loop)
    {
        m_lifeTimer = Duration;
        // Loop restarts keep the current world position, and only fresh starts snap back to the
        // emitter.
        if (!_loop && World)
        {
            transform.position = m_originalParent.position;
        }
        
        if (m_affectChildren && m_childFXSystems != null && m_childFXSystems.Length > 0)
        {
            foreach (FXSystem fX in m_childFXSystems)
            {
                if (fX != this)
                {
                    // On a loop restart, looping children are left on their own cycle and only
                    // non-looping ones are replayed.
                    if (!_loop || !fX.Loop)
                    {
                        fX.Play(m_affectChildren);
                    }
                }
            }
        }
        
        
        Evaluate(0, true);
    }

    public bool IsPlaying
    {
        get
        {
            return m_lifeTimer > 0;
        }
    }

    protected virtual void Evaluate(float _lerp, bool _reset)
    {
        if(_reset)
        {
            m_lifeLerp = 0;
        }
        if (ScrollOverLifetime)
        {
            Vector2 scroll;
			int i = 0;
            for (; i < ScrollTextures.Length; i++)
            {
                if (!ScrollContinuous)
                {
                    scroll = Scroll[i] * _lerp;
                }
                else
                {
                    // Continuous mode adds Scroll per second to the current offset and ignores
                    // _lerp.
                    scroll = renderer.material.GetTextureOffset(ScrollTextures[i]);
                    scroll += Scroll[i] * Time.deltaTime;
                }
                // Each offset component is pulled back by one when it reaches ±1, so 1.2 becomes
                // 0.2.
                if(scroll.x >= 1)
                {
                    scroll.x--;
                }
                else if(scroll.x <= -1)
                {
                    scroll.x++;
                }

                if(scroll.y >= 1)
                {
                    scroll.y--;
                }
                else if(scroll.y <= -1)
                {
                    scroll.y++;
                }

                renderer.material.SetTextureOffset(ScrollTextures[i], scroll);
            }
        }
        if (ColorOverLifetime)
        {
            renderer.material.SetColor(ColorName, ColorGradient.Evaluate(_lerp));
        }
        if (TransformOverLifetime)
        {
            if (PosEnabled)
            {
                transform.localPosition = Vector3.Lerp(m_basePosition, TargetPosition, _lerp);
            }
            if (RotEnabled)
            {
                if(!RotContinuous)
                {
                    transform.localRotation = Quaternion.Euler(Vector3.Lerp(m_baseRotation, TargetRotation, _lerp));
                }
                else
                {
                    // Continuous rotation turns by TargetRotation degrees per second and ignores
                    // _lerp.
                    transform.Rotate(TargetRotation * Time.deltaTime, Space.Self);
                }
            }
            if (ScaleEnabled)
            {
                // On a reset call with ResetScale, _lerp is 0, so the blend returns m_baseScale
                // even in continuous mode.
                if(!ScaleContinuous || (_reset && ResetScale))
                {
                    transform.localScale = Vector3.Lerp(m_baseScale, new Vector3(TargetScaleX.Evaluate(m_lifeLerp), TargetScaleY.Evaluate(m_lifeLerp), TargetScaleZ.Evaluate(m_lifeLerp)) * TargetScaleMultiplier, _lerp);
                }
                else
                {
                    transform.localScale += new Vector3(TargetScaleX.Evaluate(m_lifeLerp), TargetScaleY.Evaluate(m_lifeLerp), TargetScaleZ.Evaluate(m_lifeLerp)) * TargetScaleMultiplier * Time.deltaTime;
                }
            }
        }
    }

    void OnEnable()
    {
        // Each activation of the object starts playback, with PlayChildrenDefault choosing whether
        // children play too.
        if (PlayOnEnable)
        {
            Play(PlayChildrenDefault);
        }
    }
}
