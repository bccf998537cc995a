/*
 * Turns its block a quarter turn about its local up axis from its Awake rotation, and back. When a
 * turn finishes, the quads' myDir values are relabelled so that Block.GetQuad matches the new
 * facing.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A target that turns its block 90 degrees about its up axis, and back.
/// </summary>
[RequireComponent(typeof(Block))]
public class Rotator : MonoBehaviour, ITarget
{
    public float rotateTime = 0.5f;

    Block block;
    Quaternion originRot;
    bool isRotated;
    Tween tween;

    void Awake()
    {
        block = GetComponent<Block>();
        originRot = transform.rotation;
    }

    public void Activate()
    {
        RotateTo(true);
    }

    public void Deactivate()
    {
        RotateTo(false);
    }

    void RotateTo(bool rotated)
    {
        if (isRotated == rotated)
        {
            return;
        }
        isRotated = rotated;

        block.myProj.ResetInvisible();
        // Kill(true) finishes a running turn first, including its relabelling OnComplete. The new
        // turn therefore starts from that turn's end, and the labels stay in step with the number
        // of finished turns.
        tween?.Kill(true);
        Quaternion start = transform.rotation;
        Quaternion end = rotated ? originRot * Quaternion.Euler(0, 90, 0) : originRot;
        float t = 0;
        // t runs from 0 to 1 and is lerped between the start and end captured above.
        tween = DOTween.To(() => t, x =>
        {
            t = x;
            transform.rotation = Quaternion.Lerp(start, end, x);
        }, 1f, rotateTime).OnComplete(() =>
        {
            foreach (var quad in block.quadList)
            {
                // This runs only at the end of the turn, so the labels name the old sides while
                // the block is turning.
                quad.myDir = Quad.Rotate(quad.myDir, rotated ? 90 : -90);
            }
            Events.MapChangeEvent.Invoke();
        });
    }
}
