/*
 * While active, a magnet pulls the nearest Metal that lies along its up direction on screen. The M
 * key toggles it, and CheckIfAttach runs on activation and after every completed projection. It
 * turns up into a screen direction and tests each metal's screen offset from the parent
 * projectable for alignment. It keeps the closest metal within maxRangeSq, then gives up if any
 * entry of InvisibleManager.Instance.projSet lies on the same line nearer than that metal. It
 * holds one metal at a time, and Deactivate releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Magnet : Mech, ITarget
{
    /// <summary>
    /// Squared world distance: 16 limits the pull to 4 units, and a metal at exactly 4 still
    /// qualifies.
    /// </summary>
    private static float maxRangeSq = 16;
    [HideInEditor] public Projectable myProj;
    [HideInEditor] public Projectable parentProj;
    [HideInEditor] public bool isActive = false;
    List<Metal> metalList = new List<Metal>();
    Metal attachedMetal;

    protected override void Awake()
    {
        base.Awake();
        if (myProj == null)
        {
            myProj = GetComponent<Projectable>();
        }

        // The metal list is filled once here, so Metals that FindObjectsOfType does not return in
        // Awake are never pulled.
        metalList.AddRange(FindObjectsOfType<Metal>());
    }

    void Start()
    {
        if (parentProj == null)
        {
            parentProj = myProj.parentProjectable;
        }

        Events.ProjectionCompleteEvent.AddListener(CheckIfAttach);
    }

    void OnDestroy()
    {
        Events.ProjectionCompleteEvent.RemoveListener(CheckIfAttach);
    }

    void Update()
    {
        // With a metal attached, M releases it; otherwise M activates, which reruns the attach
        // check even if already active.
        if (Input.GetKeyDown(KeyCode.M))
        {
            if (attachedMetal)
            {
                Deactivate();
            }
            else
            {
                Activate();
            }
        }
    }

    private void CheckIfAttach()
    {
        if (!isActive)
        {
            return;
        }

        if (attachedMetal != null)
        {
            return;
        }

        Vector3 v1 = OrthoIso.Utility.WorldToScreen(transform.up).normalized;
        Vector3Int basePos = parentProj.screenCoord;
        Metal targetMetal = null;
        float targetDist = maxRangeSq;
        foreach (var metal in metalList)
        {
            Vector3 v2 = metal.myProj.screenCoord - basePos;
            if (IsAlign(v1, v2))
            {
                // Rebuilds v2.z from v1 using the x ratio (or the y ratio when v1.x is 0), which
                // puts v2's depth on the beam line: v1 (1,0,0.5) and v2.x 4 give v2.z 2.
                if (v1.x != 0)
                {
                    v2.z = v2.x / v1.x * v1.z;
                }
                else
                {
                    v2.z = v2.y / v1.y * v1.z;
                }

                float dist = OrthoIso.Utility.ScreenToWorld(v2).sqrMagnitude;
                if (dist > targetDist)
                {
                    continue;
                }

                targetMetal = metal;
                targetDist = dist;
            }
        }

        if (targetMetal)
        {
            //check for obstacles touched earlier
            foreach (var proj in InvisibleManager.Instance.projSet)
            {
                Vector3 v2 = proj.coord - basePos;
                if (IsAlign(v1, v2))
                {
                    if (v1.x != 0)
                    {
                        v2.z = v2.x / v1.x * v1.z;
                    }
                    else
                    {
                        v2.z = v2.y / v1.y * v1.z;
                    }

                    float v2sqrMagnitude = OrthoIso.Utility.ScreenToWorld(v2).sqrMagnitude;
                    // Entries at or beyond the chosen metal's distance are ignored; any nearer
                    // aligned entry blocks the attach entirely.
                    if (v2sqrMagnitude >= targetDist)
                    {
                        continue;
                    }

                    return;
                }
            }

            Attach(targetMetal);
        }
    }

    public void Activate()
    {
        isActive = true;
        CheckIfAttach();
    }

    public void Deactivate()
    {
        isActive = false;
        if (attachedMetal != null)
        {
            Detach(attachedMetal);
            attachedMetal = null;
        }
    }

    private void Attach(Metal metal)
    {
        attachedMetal = metal;
        metal.Attach(this);
    }

    private void Detach(Metal metal)
    {
        // Only releases the metal; Deactivate clears attachedMetal itself.
        metal.Detach();
    }

    private bool IsAlign(Vector3 v1, Vector3 v2)
    {
        // Depths of opposite sign reject at once; a zero z on either side passes to the screen
        // test, which needs the x,y directions to point the same way (dot about 1).
        if ((v1.z > 0 && v2.z < 0) || (v1.z < 0 && v2.z > 0))
        {
            return false;
        }

        return Mathf.Approximately(Vector2.Dot(((Vector2)v1).normalized, ((Vector2)v2).normalized), 1);
    }

}
