/*
 * Lets the player lift this block into its blockHolder and set it down one cell above a target.
 * Pickup resets the block's invisibility, removes it from InvisibleManager's set and turns off its
 * quad and trigger colliders. Putting it down undoes those steps in reverse order and restores the
 * parent and rotation it had. Each method returns false when the block is already in the state
 * asked for.
 */
using DG.Tweening;
using OrthoIso;
using UnityEngine;

/// <summary>
/// A block that the player can lift onto its block holder and put down on another block.
/// </summary>
[RequireComponent(typeof(Block))]
public class Carryable : MonoBehaviour
{
    /// <summary>
    /// This field is static, so every carryable shares the same slide time into the holder.
    /// </summary>
    public static float carryTime = 0.3f;

    [HideInEditor] public Block block;
    [HideInEditor] public bool isCarried;
    [HideInEditor] public Quaternion savedRotation;

    Hint hint;
    Transform originParent;
    Tween carryTween;

    void Awake()
    {
        block = GetComponent<Block>();
        hint = GetComponentInChildren<Hint>(true);
        // A block that is put down goes back under the parent it had at Awake.
        originParent = transform.parent;
        savedRotation = transform.rotation;
    }

    public bool TryCarry(PlayerController player)
    {
        if (isCarried)
        {
            return false;
        }

        isCarried = true;
        savedRotation = transform.rotation;
        block.myProj.ResetInvisible();
        InvisibleManager.Instance.RemoveProjFromSet(block.myProj);
        block.SetQuadCollision(false);
        block.myProj.boxCollider.enabled = false;

        transform.parent = player.blockHolder;
        // The tween is kept so that TryPutDown can kill it. Otherwise a put-down within the slide
        // would let the tween keep pulling localPosition toward zero under the old parent.
        carryTween = transform.DOLocalMove(Vector3.zero, carryTime);
        Events.MapChangeEvent.Invoke();
        return true;
    }

    public bool TryPutDown(Transform target)
    {
        if (!isCarried)
        {
            return false;
        }

        // The cell is the rounded position one unit above the target. For example, a target at (2,
        // 0, 1) gives cell (2, 1, 1).
        Vector3Int cell = Vector3Int.RoundToInt(target.position + Vector3.up);
        // The carried block left the set at pickup, so it never counts as occupying its own cell.
        foreach (var proj in InvisibleManager.Instance.projSet)
        {
            if (proj.isBlock && proj.coord == cell)
            {
                return false;
            }
        }

        carryTween?.Kill();
        transform.parent = originParent;
        transform.position = cell;
        transform.rotation = savedRotation;
        isCarried = false;

        block.myProj.boxCollider.enabled = true;
        block.SetQuadCollision(true);
        block.myProj.ResetInvisible();
        InvisibleManager.Instance.AddProjToSet(block.myProj);
        return true;
    }

    public void ShowHint(bool isShown)
    {
        if (hint != null)
        {
            hint.ShowIndicator(isShown);
        }
    }
}
