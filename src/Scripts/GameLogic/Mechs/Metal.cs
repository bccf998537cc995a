/*
 * An object that a Magnet can pull. It stays kinematic by default, with a very light rigidbody
 * that is locked in rotation and in x and z position, so once released it can only fall straight
 * down. Attach tweens it with DOTween to one unit along the magnet's up from the magnet's parent
 * projectable and reparents it there. Detach kills the tween, restores the original parent and
 * hands it to physics. Landing on a Block snaps it onto the block's screen depth, and dropping
 * below the player's deathY respawns it at its start. View-tweening and freeze events pause and
 * resume an active tween.
 */
using UnityEngine;
using DG.Tweening;

public class Metal : MonoBehaviour
{
    static float tweenTime = 0.5f;
    /// <summary>
    /// Rotation and x/z position frozen, leaving only vertical movement when non-kinematic; Detach
    /// reapplies this.
    /// </summary>
    RigidbodyConstraints detachConstraint = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX;
    [HideInEditor] public Rigidbody rigidbody;
    [HideInEditor] public Projectable myProj;
    [HideInEditor] public Transform originParent;

    Vector3 originPos;
    Magnet attachedMagnet;
    Tween myTween;

    bool _isTweening = false;

    void Awake()
    {
        if (rigidbody == null)
        {
            rigidbody = GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = gameObject.AddComponent<Rigidbody>();
            }
        }
        rigidbody.mass = 0.01f;
        rigidbody.isKinematic = true;
        rigidbody.constraints = detachConstraint;

        if (myProj == null)
        {
            myProj = GetComponent<Projectable>();
        }
        if (originParent == null)
        {
            originParent = transform.parent;
        }
        // World position at Awake, restored by Respawn.
        originPos = transform.position;
    }

    void Start()
    {
        Events.ViewTweeningEvent.AddListener(TweenPause);
        Events.FreezeEvent.AddListener(TweenPause);
    }

    void OnDestroy()
    {
        Events.ViewTweeningEvent.RemoveListener(TweenPause);
        Events.FreezeEvent.RemoveListener(TweenPause);
    }

    void Update()
    {
        TestDeath();
    }

    public void Attach(Magnet magnet)
    {
        attachedMagnet = magnet;
        _isTweening = true;
        // The end point is computed once at attach time, and the linear move takes tweenTime (0.5
        // s).
        myTween = transform.DOMove(magnet.parentProj.transform.position + magnet.transform.up, tweenTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            _isTweening = false;
            return;
        });
        // Reparenting happens at once, while the tween is still moving the object.
        transform.parent = magnet.parentProj.transform;
        rigidbody.isKinematic = true;
        // Raises the map change immediately rather than when the tween ends, so listeners recheck
        // at the start of the pull.
        Events.MapChangeEvent.Invoke();
    }

    public void Detach()
    {
        if (myTween != null)
        {
            myTween.Kill();
        }
        transform.parent = originParent;
        attachedMagnet = null;
        rigidbody.isKinematic = false;
        rigidbody.constraints = detachConstraint;
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<Block>())
        {
            // Only a contact normal exactly equal to up counts, meaning the metal landed on top of
            // the block.
            if (collision.contacts[0].normal == Vector3.up)
            {
                rigidbody.isKinematic = true;
                var screenCoord = myProj.screenCoord;
                var bottomScreenCoord = collision.gameObject.GetComponent<Projectable>().screenCoord;
                if (CameraController.Instance.currView == View.ISO)
                {
                    // In ISO view the z offset from the block is kept modulo 3: z 7 over block z 2
                    // gives offset 5, then 2, so z becomes 4. C# % keeps the sign, so -4 gives -1.
                    // Other views copy the block's z.
                    var screenOffset = screenCoord.z - bottomScreenCoord.z;
                    screenOffset %= 3;
                    screenCoord.z = bottomScreenCoord.z + screenOffset;
                }
                else
                {
                    screenCoord.z = bottomScreenCoord.z;
                }
                // Stays at the snapped position because the body was made kinematic above.
                transform.position = OrthoIso.Utility.ScreenToWorld(screenCoord);
                Events.MapChangeEvent.Invoke();
            }
        }
    }

    void TestDeath()
    {
        if (transform.position.y < PlayerController.Instance.deathY)
        {
            Respawn();
        }
    }

    void Respawn()
    {
        transform.parent = originParent;
        transform.position = originPos;
        rigidbody.isKinematic = true;
        Events.MapChangeEvent.Invoke();
    }

    void TweenPause(bool isPause)
    {
        if (myTween != null)
        {
            // Only a tween still in progress is paused or resumed; OnComplete clears the flag.
            if (_isTweening)
            {
                if (isPause)
                {
                    myTween.Pause();
                }
                else
                {
                    myTween.Play();
                }
            }
        }
    }
}
