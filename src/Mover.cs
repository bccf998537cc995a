/*
 * Slides its block from its Awake position by offset when activated and back when deactivated. The
 * target is absolute, so an interrupted slide still ends on the origin or on origin plus offset.
 * BlockMoveEvent and MapChangeEvent fire only when a slide finishes.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A target that moves its block by an offset, and back.
/// </summary>
[RequireComponent(typeof(Block))]
public class Mover : MonoBehaviour, ITarget
{
    public Vector3 offset = Vector3.right;
    public float moveTime = 0.5f;
    public GameObject trailGameObject;

    Block block;
    Vector3 originPos;
    bool isMoved;
    Tween tween;

    void Awake()
    {
        block = GetComponent<Block>();
        originPos = transform.position;
        if (trailGameObject == null)
        {
            // Without a Trail child, a new empty GameObject is made at the scene root, not under
            // this block.
            var trail = transform.Find("Trail");
            trailGameObject = trail != null ? trail.gameObject : new GameObject("Trail");
        }
    }

    public void Activate()
    {
        MoveTo(true);
    }

    public void Deactivate()
    {
        MoveTo(false);
    }

    void MoveTo(bool moved)
    {
        if (isMoved == moved)
        {
            return;
        }
        isMoved = moved;

        block.myProj.ResetInvisible();
        // Kill without completing skips the old OnComplete, so after a reversal mid-slide only the
        // new slide raises the events. The new slide starts from wherever the block stopped.
        tween?.Kill();
        tween = transform.DOMove(moved ? originPos + offset : originPos, moveTime).OnComplete(() =>
        {
            Events.BlockMoveEvent.Invoke();
            Events.MapChangeEvent.Invoke();
        });
    }
}
