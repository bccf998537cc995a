/*
 * A pressure button that counts the player and uncarried carryables inside its trigger and drives
 * its list of targets. The first collider to enter starts a press coroutine, which sinks the cap,
 * waits briefly and then activates every target. The last collider to leave starts a release
 * coroutine, which raises the cap and deactivates the targets. Each coroutine stops the other
 * before it starts, and the shared tween is killed before a new one begins. A non-resettable
 * button disables itself after its first press.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Button : Mech
{
    [HideInEditor]
    public Transform buttonCap;
    [HideInEditor]
    public BoxCollider collider;

    public static float AnimTimer = .2f;
    public static WaitForSeconds DelayTimer = new WaitForSeconds(.1f);

    [HideInEditor]
    public HashSet<Collider> triggers = new HashSet<Collider>();

    public List<Target> targets = new List<Target>();
    public bool isResettable = true;

    Tween tween = null;

    protected override void Awake()
    {
        base.Awake();

        // The loop keeps overwriting buttonCap, so the last child renderer whose object name
        // contains "Cap" wins.
        if (buttonCap == null)
        {
            var mrs = GetComponentsInChildren<MeshRenderer>();
            foreach (var mr in mrs)
            {
                if (mr.gameObject.name.Contains("Cap"))
                {
                    buttonCap = mr.transform;
                }
            }
        }

        if (buttonCap != null && buttonCap.gameObject.GetComponent<DrawOutline>() == null)
        {
            buttonCap.gameObject.AddComponent<DrawOutline>();
        }

        if (collider == null)
        {
            collider = GetComponent<BoxCollider>();
        }
    }



    private void OnTriggerEnter(Collider other)
    {
        if (myProj.isLockedByAppear)
        {
            return;
        }

        Transform p = other.transform.parent;
        Carryable carry = p ? p.GetComponent<Carryable>() : null;
        // A carryable is found through the collider's parent, and one that is being carried
        // doesn't count as pressing.
        if (other.GetComponent<PlayerController>() || ( carry && !carry.isCarried ) )
        {
            if (triggers.Contains(other))
            {
                return;
            }

            triggers.Add(other);
            // Only the change from an empty set to one occupant presses, so a second occupant
            // doesn't restart the press.
            if (triggers.Count == 1)
            {
                StopAllCoroutines();
                StartCoroutine(ButtonPress());
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (myProj.isLockedByAppear)
        {
            return;
        }
        if (!triggers.Contains(other))
        {
            return;
        }
        Transform p = other.transform.parent;
        Carryable carry = p ? p.GetComponent<Carryable>() : null;
        // Exit accepts a carryable whether or not it is carried, so one picked up while resting on
        // the button can still leave the set.
        if (other.GetComponent<PlayerController>() || carry != null)
        {
            triggers.Remove(other);
        }

        if (triggers.Count == 0)
        {
            StopAllCoroutines();
            StartCoroutine(ButtonRelease());
        }
    }

    IEnumerator ButtonPress()
    {
        if (buttonCap)
        {
            tween?.Kill();
            // The cap sinks by half the collider's height. For example, a collider 0.4 tall lowers
            // the cap by 0.2 over the 0.2-second AnimTimer.
            tween = buttonCap.DOLocalMove(
                Vector3.down * collider.size.y * .5f,
                AnimTimer
            ).SetEase(Ease.Linear);

            Events.SEOnceEvent.Invoke(SoundType.ButtonPress);
        }

        yield return DelayTimer;

        foreach (var target in targets)
        {
            target.Activate();
        }

        if (!isResettable)
        {
            Disappear();
        }
    }

    IEnumerator ButtonRelease()
    {
        if (buttonCap)
        {
            tween?.Kill();
            tween = buttonCap.DOLocalMove(
                Vector3.zero,
                AnimTimer
            ).SetEase(Ease.Linear);

            Events.SEOnceEvent.Invoke(SoundType.ButtonRelease);
        }

        yield return DelayTimer;

        foreach (var target in targets)
        {
            target.Deactivate();
        }
    }

    private void Disappear()
    {
        // Reusing the appear lock makes both trigger handlers return early from now on, and the
        // zero-size collider stops any further contacts.
        myProj.isLockedByAppear = true; //could change to volume later, but for appear should be sufficient
        collider.size = Vector3.zero;
        DisableOutline();
        if (buttonCap)
        {
            buttonCap.gameObject.SetActive(false);
        }

        foreach (var ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.gameObject.SetActive(false);
        }
    }

    private void DisableOutline()
    {
        DrawOutline[] dos = GetComponentsInChildren<DrawOutline>();
        foreach(DrawOutline d in dos)
        {
            d.RemoveFromOutlineList();
        }
    }

}
