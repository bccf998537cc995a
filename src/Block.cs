/*
 * Groups a block's Quad children so callers can find one side or switch all six at once. Awake
 * fills myProj and quadList only when they are still empty, so values already set are kept.
 * Layout.Block keeps a new block inactive until its quads exist, so this scan finds all of them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit block made of its six Quad children.
/// </summary>
[RequireComponent(typeof(Projectable))]
public class Block : MonoBehaviour
{
    [HideInEditor] public Projectable myProj;
    [HideInEditor] public List<Quad> quadList = new List<Quad>();

    void Awake()
    {
        if (myProj == null)
        {
            myProj = GetComponent<Projectable>();
        }

        // Only an empty list is rebuilt. The scan covers direct children only, in hierarchy order,
        // and skips any child without a Quad.
        if (quadList.Count == 0)
        {
            foreach (Transform child in transform)
            {
                var quad = child.GetComponent<Quad>();
                if (quad != null)
                {
                    quadList.Add(quad);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first quad whose myDir matches, or null if none does. Rotator rewrites myDir
    /// after a turn, so the lookup follows the current facing and not the child's name.
    /// </summary>
    public Quad GetQuad(QuadDir dir)
    {
        foreach (var quad in quadList)
        {
            if (quad.myDir == dir)
            {
                return quad;
            }
        }
        return null;
    }

    public void SetQuadCollision(bool enable)
    {
        foreach (var quad in quadList)
        {
            quad.boxCollider.enabled = enable;
        }
    }

    public void SetQuadGameObject(bool active)
    {
        foreach (var quad in quadList)
        {
            quad.gameObject.SetActive(active);
        }
    }
}
