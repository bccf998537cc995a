/*
 * Makes its block vanish when activated and return when deactivated. Vanishing hides the mesh,
 * drops the block from InvisibleManager's set and makes any player in the block's hierarchy fall.
 * A repeated call in the same state does nothing.
 */
using UnityEngine;

/// <summary>
/// A target that takes its block away, and back.
/// </summary>
[RequireComponent(typeof(Block))]
public class Crumble : MonoBehaviour, ITarget
{
    Block block;
    bool isCrumbled;

    void Awake()
    {
        block = GetComponent<Block>();
    }

    public void Activate()
    {
        if (isCrumbled)
        {
            return;
        }
        isCrumbled = true;

        // A player that is a descendant of this block falls before the block leaves the set.
        var player = GetComponentInChildren<PlayerController>();
        if (player) { player.Fall(); }

        block.myProj.ResetInvisible();
        block.myProj.HideMesh();
        InvisibleManager.Instance.RemoveProjFromSet(block.myProj);
        Events.MapChangeEvent.Invoke();
    }

    public void Deactivate()
    {
        if (!isCrumbled)
        {
            return;
        }
        isCrumbled = false;

        block.myProj.ShowMesh();
        InvisibleManager.Instance.AddProjToSet(block.myProj);
        Events.MapChangeEvent.Invoke();
    }
}
