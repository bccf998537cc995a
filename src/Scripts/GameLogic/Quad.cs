/*
 * One face of a block, named by the QuadDir whose world axis its up vector points along. Static
 * helpers map between QuadDir and up vectors, rotate the four lowest enum values around Y, and
 * classify a face as facing, backing or side-on for the ISO, FRONT and LEFT views. In Awake each
 * instance finds its parent block's Projectable, its Mesh child and its collider, and SetRigidbody
 * adds a light, fully frozen rigidbody on first use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for limited length side of block / non-basic block, with adjustable thickness
/// </summary>
public class Quad : MonoBehaviour
{
    public QuadDir myDir = QuadDir.NONE;
    public Projectable myBlockProj;
    public Transform mesh;
    public BoxCollider boxCollider;
    public Rigidbody rigidbody;

    /// <summary>
    /// FRONT maps to Vector3.back and BACK to Vector3.forward.
    /// </summary>
    static Dictionary<QuadDir, Vector3> quadUpDicts = new Dictionary<QuadDir, Vector3>()
        {
            {QuadDir.TOP, Vector3.up},
            {QuadDir.FRONT, Vector3.back},
            {QuadDir.LEFT, Vector3.left},
            {QuadDir.BOTTOM, Vector3.down},
            {QuadDir.BACK, Vector3.forward},
            {QuadDir.RIGHT, Vector3.right}
        };

    /// <summary>
    /// bottom-left-back screen coordinate of this quad
    /// </summary>
    public Vector3 screenCoord => OrthoIso.Utility.WorldToScreen(
        transform.position - transform.up * 0.5f);

    void Awake()
    {
        if (myBlockProj == null)
        {
            myBlockProj = transform.parent.GetComponent<Projectable>();
        }

        if (mesh == null)
        {
            mesh = transform.Find("Mesh");
        }

        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }

        if (myDir == QuadDir.NONE)
        {
            // Stays NONE unless up lies within about 8 degrees (dot above 0.99) of one of the six
            // axes.
            myDir = GetQuadByUp(transform.up);
        }
    }

    /// <summary>
    /// Set the related rigidbody with specific settings
    /// </summary>
    public void SetRigidbody(bool set)
    {
        if (rigidbody == null)
        {
            rigidbody = GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = gameObject.AddComponent<Rigidbody>();
            }

            // Mass and constraints are set only when the body is first found or added; later calls
            // only toggle isKinematic.
            rigidbody.mass = 0.01f;
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }

        rigidbody.isKinematic = set;
    }

    public static QuadDir GetQuadByUp(Vector3 v)
    {
        // The axes are orthogonal, so at most one can pass the 0.99 test and the dictionary's
        // order does not matter.
        foreach (var dir in quadUpDicts.Keys)
        {
            if (Vector3.Dot(quadUpDicts[dir], v) > 0.99f)
            {
                return dir;
            }
        }

        return QuadDir.NONE;
    }

    public static Vector3 GetUpByQuad(QuadDir quadDir)
    {
        return quadUpDicts[quadDir];
    }

    public static QuadDir Rotate(QuadDir dir, float rotY)
    {
        // Enum values from 4 up are returned unchanged; only values 0 to 3 rotate.
        if ((int)dir >= 4)
        {
            return dir;
        }

        // Each 90 degrees of rotY steps the index back by one, and +4 keeps the sum non-negative
        // within a full turn: dir 1 with rotY 90 gives (1+4-1)%4 = 0, and with rotY 270 gives 2.
        int turn = -Mathf.RoundToInt(rotY / 90);
        return (QuadDir)(((int)dir + 4 + turn) % 4);
    }


    public static QuadFacing GetQuadFacingByUp(Vector3 up, View view)
    {
        QuadDir dir = GetQuadByUp(up);
        switch (view)
        {
            case View.ISO:
                // In ISO view FRONT, LEFT and TOP face the camera; every other direction, NONE
                // included, counts as BACK.
                if (dir == QuadDir.FRONT || dir == QuadDir.LEFT || dir == QuadDir.TOP)
                {
                    return QuadFacing.FACE;
                }
                else
                {
                    return QuadFacing.BACK;
                }
            case View.FRONT:
                if (dir == QuadDir.FRONT)
                {
                    return QuadFacing.FACE;
                }
                else if (dir == QuadDir.BACK)
                {
                    return QuadFacing.BACK;
                }
                else
                {
                    return QuadFacing.SIDE;
                }
            case View.LEFT:
                if (dir == QuadDir.LEFT)
                {
                    return QuadFacing.FACE;
                }
                else if (dir == QuadDir.RIGHT)
                {
                    return QuadFacing.BACK;
                }
                else
                {
                    return QuadFacing.SIDE;
                }
        }

        // Any view other than ISO, FRONT or LEFT gives NONE.
        return QuadFacing.NONE;
    }

    void OnTriggerEnter(Collider other)
    {
    }

    public void ResetPosition()
    {
        // Puts the quad half a unit along its up from the parent block, scaled by only the x
        // component of the grandparent's lossy scale.
        transform.position = transform.parent.position + (transform.up * .5f * transform.parent.parent.lossyScale.x);
    }
}
