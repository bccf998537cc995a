/*
 * Drives the orthographic camera. It sits disToCenter units behind a follow point along the
 * current view's direction, eases toward that spot in FixedUpdate, and swings around the point
 * with a DOTween when ViewInputEvent picks another view. FocusEvent runs a coroutine that zooms
 * and pans through a chain of FocusInfo targets and then returns. isCameraRotating and
 * isCameraFocusing keep these motions apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using OrthoIso;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    // singleton
    private static CameraController instance;
    /// <summary>
    /// Returns the instance set in Awake, or searches the scene if accessed before that.
    /// </summary>
    public static CameraController Instance 
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType<CameraController>();
            }
            return instance;
        }
    }

    public float rotateTime = 0.5f;

    // camera components
    public Camera camera;
    public PlayerController player;
    public ScreenBlur screenBlur;
    public MosaicEffect mosaic;

    // camera motion
    [SerializeField] private Vector3 m_followBoxCenter = new Vector3(0, 0, 0);   // record the center of the focus box
    /// <summary>
    /// Added to the camera position on top of the rotated distance, so (0, 2, 0) lifts the camera
    /// two units without changing its angle.
    /// </summary>
    [SerializeField] private Vector3 m_followBoxOffset = new Vector3(0, 2, 0);

    private float originalSize = 5f;

    // visual static configs
    public static float disToCenter = 25;
    public View initView = View.FRONT;
    public View currView = View.FRONT;
    /// <summary>
    /// Euler angles for each view. Only ISO, FRONT and LEFT have entries, so GetCameraRotation
    /// throws KeyNotFoundException for any other View.
    /// </summary>
    public static Dictionary<View, Vector3> camRot = new Dictionary<View, Vector3>()
    {
        { View.ISO,   new Vector3(35.264f, 45, 0) },
        { View.FRONT, new Vector3(0, 0, 0) },
        { View.LEFT,  new Vector3(0, 90, 0) }
    };

    // screen punch configs
    public static Dictionary<View, Vector3> punchDirs = new Dictionary<View, Vector3>()
    {
        { View.ISO,   new Vector3(0.1f, 0.1f, -0.1f) },
        { View.FRONT, new Vector3(0.1f, 0, 0) },
        { View.LEFT,  new Vector3(0, 0, 0.1f) }
    };
    private static float punchDuration = 0.5f;
    private static int punchVibrato = 10;

    // helper
    private float interpolateTime = 10;

    // DOTween
    private Tween tween;
    private Tween volumeTween;

    // flags
    public bool isCameraRotating = false;
    public bool isCameraFocusing = false;

    // Interfaces
    private void Awake()
    {
        instance = this;
        // Snaps to initView's pose at once, using only the follow box fields and not the
        // components fetched below.
        InitView();

        if (screenBlur == null)
        {
            screenBlur = GetComponent<ScreenBlur>();
        }

        if (mosaic == null)
        {
            mosaic = GetComponent<MosaicEffect>();
        }

        if (camera == null)
        {
            camera = GetComponent<Camera>();
        }

        //get the default config values;
        originalSize = camera.orthographicSize;
        // Needs a MosaicEffect that is assigned or present on this object.
        mosaic.SetStep(40f);
    }

    private void InitView()
    {
        currView = initView;
        transform.position = GetCameraWorldPos();
        transform.rotation = this.GetCameraRotation();
    }

    private void Start()
    {
        if (player == null)
        {
            player = PlayerController.Instance;
        }

        Events.ViewInputEvent.AddListener(SetView);
        Events.FocusEvent.AddListener(Focus);
        // Input stays frozen until the mosaic tween finishes and ResumeGame unfreezes it.
        Mosaic();
    }

    private void OnDestroy()
    {
        Events.ViewInputEvent.RemoveListener(SetView);
        Events.FocusEvent.RemoveListener(Focus);
    }

    private void FixedUpdate()
    {
        // Rotation and focus tweens set transform.position themselves, so following pauses while
        // either runs.
        if (isCameraRotating || isCameraFocusing)
        {
            return;
        }
        Vector3 curPos = transform.position;
        Vector3 dist = GetCameraWorldPos() - curPos;
        // Each axis moves a tenth of its remaining gap per fixed step, and only while the squared
        // gap exceeds 0.1. A 5-unit gap moves 0.5, while a 0.3-unit gap (0.09 squared) is left as
        // is.
        for (int i = 0; i < 3; ++i)
        {
            float axisDist = dist[i];
            if (axisDist * axisDist > 0.1f)
            {
                curPos[i] += axisDist / interpolateTime;
            }
        }

        transform.position = curPos;
    }

    // Logics

    private void SetView(View v)
    {
        // View requests during focus or while the player is in the air are dropped, not queued.
        if (isCameraFocusing) return;

        if (player.isInAir) return;

        // NEXT and PREV resolve to a concrete view and recurse once; a resolved NONE, caused by
        // locked views, ends there.
        if (v == View.NEXT)
        {
            SetView(GetNextView());
        }
        else if (v == View.PREV)
        {
            SetView(GetPrevView());
        }
        else if(v == View.NONE)
        {
            return;
        }
        else
        {
            if (currView == v)
            {
                ShakeScreen();
            }
            else
            {
                currView = v;

                Events.ViewTweeningEvent.Invoke(true);
                // Set before the tween starts so that FixedUpdate stops pulling the camera; the
                // tween's OnComplete clears it.
                isCameraRotating = true;
                TweenCameraRotate();

                Events.SEOnceEvent.Invoke(SoundType.CameraMove);
            }
        }
    }

    // get the next/prev view
    private View GetNextView()
    {
        // The forward cycle is ISO, FRONT, LEFT, then ISO again. From FRONT, a locked left view
        // means no change; from LEFT, a locked isometric view wraps to FRONT.
        switch (currView)
        {
            case View.ISO:
                return View.FRONT;
            case View.FRONT:
                if (!InputManager.leftViewLocked)
                {
                    return View.LEFT;
                }
                else
                {
                    return View.NONE;
                }
            case View.LEFT:
                if (!InputManager.isoViewLocked)
                {
                    return View.ISO;
                }
                else
                {
                    return View.FRONT;
                }
            default:
                return View.NONE;
        }
    }
    private View GetPrevView()
    {
        // The backward cycle is ISO, LEFT, FRONT, then ISO again, skipping locked views. From
        // FRONT with both views locked, there is no change.
        switch (currView)
        {
            case View.ISO:
                if (!InputManager.leftViewLocked)
                {
                    return View.LEFT;
                }
                else
                {
                    return View.FRONT;
                }
            case View.FRONT:
                if (!InputManager.isoViewLocked)
                {
                    return View.ISO;
                }
                else if (!InputManager.leftViewLocked)
                {
                    return View.LEFT;
                }
                else
                {
                    return View.NONE;
                }
            case View.LEFT:
                return View.FRONT;
            default:
                return View.NONE;
        }
    }

    // change camera pos & rot by DOTween
    private void TweenCameraRotate()
    {
        // The tweened value is the angle in radians turned so far, and the rotation blends by the
        // same fraction. With default fields, FRONT to LEFT gives startVec (0, 0, -25) and endVec
        // (-25, 0, 0), so endRad is about 1.571. At x = 0.785, the camera is halfway round the
        // arc.
        Vector3 center = m_followBoxCenter + m_followBoxOffset;
        Vector3 startVec = transform.position - center;
        Vector3 endVec = GetCameraWorldPos() - center;
        Quaternion startQuat = transform.rotation;
        Quaternion endQuat = GetCameraRotation(currView);
        float rad = 0f;
        float endRad = Mathf.Deg2Rad * Vector3.Angle(startVec, endVec);

        if(tween != null)
        {
            // Kill(false) stops the old tween without completing it, so its OnComplete never runs.
            tween.Kill(false);
        }

        tween = DOTween.To(() => rad,
                           (x) =>
                           {
                               transform.position = center + Vector3.RotateTowards(startVec, endVec, x, 0);
                               transform.rotation = Quaternion.Lerp(startQuat, endQuat, x / endRad);
                               rad = x;
                           },
                           endRad,
                           rotateTime)
                   .OnComplete(() =>
                   {
                       isCameraRotating = false;
                       Events.ViewTweeningEvent.Invoke(false);
                       tween = null;
                   });
    }

    private void Mosaic()
    {
        LevelLoader.FreezeInput(true);
        float step = OrthoIso.Var.MosaicStepMin;
        float max = OrthoIso.Var.MosaicStepMax;
        float time = OrthoIso.Var.MosaicTimeIn;
        DOTween.To(() => step,
                   (x) =>
                   {
                       step = x;
                       mosaic.SetStep(x);
                   },
                   max,
                   time).SetEase(Ease.Linear).OnComplete(ResumeGame);   // here MosaicStepMax controls the maximum level
    }

    private void ResumeGame()
    {
        LevelLoader.FreezeInput(false);
    }

    // make screen shake when no changes to view
    private void ShakeScreen()
    {
        // No shake starts while rotating or focusing, since those tweens own the camera position.
        if (isCameraRotating || isCameraFocusing) return;

        // if there's animation playing, kill it first
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill(false);
        }

        // Start shaking animation
        Vector3 punch;
        if (currView == View.ISO)
        {
            // The isometric view shakes along a random screen direction mapped to world space and
            // scaled to length 0.1; the other views use their fixed punchDirs entry.
            punch = Utility.ScreenToWorld(UnityEngine.Random.insideUnitCircle).normalized * 0.1f;
        }
        else
        {
            punch = punchDirs[currView];
        }

        tween = transform.DOPunchPosition(punch, punchDuration, punchVibrato)
                         .OnComplete(() => 
                         { 
                            tween = null; 
                         });
    }

    private void Focus(FocusInfo info)
    {
        StartCoroutine(FocusCoroutine(info));
    }

    private System.Collections.IEnumerator FocusCoroutine(FocusInfo info)
    {
        // Raised before waiting, so SetView and FixedUpdate stop while a pending rotation
        // finishes.
        isCameraFocusing = true;

        // wait for current rotation finish
        while (isCameraRotating)
        {
            yield return new WaitForSeconds(0.1f);
        }

        LevelLoader.FreezeInput(true);

        // save original focusBoxCenter, ortho params
        Vector3 savedCenter = m_followBoxCenter;
        // The zoomed size is FocusScale times the starting size; with originalSize 5 and
        // FocusScale 0.5, it would be 2.5.
        float focusSize = OrthoIso.Var.FocusScale * originalSize;
        Vector3 prevOffset = m_followBoxOffset;
        float t = 0;
        Vector3 pos = info.pos;

        // DOTween changing ortho size and offset
        while (info != null)
        {
            t = 0;
            pos = info.pos;
            Vector3 prevCenter = m_followBoxCenter;
            float prevSize = camera.orthographicSize;

            if (tween != null)
            {
                tween.Kill(false);
            }

            tween = DOTween.To(() => t,
                               x =>
                               {
                                   t = x;
                                   m_followBoxCenter = (1 - x) * prevCenter + x * pos;
                                   transform.position = m_followBoxCenter + GetCameraRotation(currView) * Vector3.back * disToCenter + (1 - x) * prevOffset;
                                   camera.orthographicSize = x * focusSize + (1 - x) * prevSize;
                               },
                               1,
                               OrthoIso.Var.FocusTime)
                         .SetUpdate(true);     // use unscaled time

            yield return new WaitForSeconds(OrthoIso.Var.FocusTime);

            if (info.onComplete != null)
            {
                info.onComplete.Invoke();
            }

            info = info.next;

            // The first target has already faded the offset out, so later targets start and end
            // without it.
            prevOffset = Vector3.zero;

            yield return new WaitForSeconds(OrthoIso.Var.FocusWaitTime);
        }

        // After the last target comes one more pause. Then t tweens back toward 0, returning the
        // center to savedCenter, the size to originalSize and the offset to m_followBoxOffset.
        yield return new WaitForSeconds(OrthoIso.Var.FocusWaitTime);

        // back to the save center
        if (tween != null)
        {
            tween.Kill(false);
        }

        tween = DOTween.To(() => t,
                           x =>
                           {
                               t = x;
                               m_followBoxCenter = (1 - x) * savedCenter + x * pos;
                               transform.position = m_followBoxCenter + GetCameraRotation(currView) * Vector3.back * disToCenter + (1 - x) * m_followBoxOffset;
                               camera.orthographicSize = x * focusSize + (1 - x) * originalSize;
                           },
                           0,
                           OrthoIso.Var.FocusTime)
                     .SetUpdate(true)     // use unscaled time
                     .OnComplete(() =>
                     {
                         isCameraFocusing = false;
                         LevelLoader.FreezeInput(false);
                     });
    }

    public void SetCameraFocusCenter(CameraFocusParam param)
    {
        // FixedUpdate then eases the camera toward the new follow point, unless a rotation or
        // focus is running.
        m_followBoxCenter = param.focusCenterPos;
        m_followBoxOffset = param.focusOffset;
    }

    // Helper: calc world pos & rot
    public Vector3 GetCameraWorldPos()
    {
        return GetCameraWorldPos(currView);
    }
    /// <summary>
    /// For FRONT, the rotation is the identity, so with center (0, 0, 0) and offset (0, 2, 0) the
    /// position is (0, 2, -25). LEFT turns the back vector to (-1, 0, 0), giving (-25, 2, 0).
    /// </summary>
    public Vector3 GetCameraWorldPos(View view)
    {
        // cam pos = : follow center + offset from center + rotate direction
        return m_followBoxCenter + GetCameraRotation(view) * Vector3.back * disToCenter + m_followBoxOffset;
    }

    public Quaternion GetCameraRotation()
    {
        return GetCameraRotation(currView);
    }
    public static Quaternion GetCameraRotation(View view)
    {
        return Quaternion.Euler(camRot[view]);
    }
}
