/*
 * Writes the object's instance ID into its renderer's material property block and reports the
 * centre of the renderer's world bounds. SetRefs looks for the renderer on the object itself
 * first, then in its children.
 */
using UnityEngine;

public class Foliage : Mech
{
    private UnityEngine.Renderer _renderer;
    private MaterialPropertyBlock materialPropertyBlock;

    protected override void Awake()
    {
        base.Awake();
        SetRefs();
        _renderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat("_InstanceID", gameObject.GetInstanceID());
        _renderer.SetPropertyBlock(materialPropertyBlock);
    }

    public Vector3 GetCenter()
    {
        SetRefs();
        return _renderer.bounds.center;
    }

    private void SetRefs()
    {
        if (_renderer == null)
        {
            _renderer = GetComponent<UnityEngine.Renderer>(); //acorn tree
        }
        if (_renderer == null)
        {
            _renderer = GetComponentInChildren<UnityEngine.Renderer>(); // grass, hedge, mushroom
        }

        // A new block is created on every call, including calls from GetCenter. The instance ID
        // already written to the renderer in Awake stays in place.
        materialPropertyBlock = new MaterialPropertyBlock();
    }
}
