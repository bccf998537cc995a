/*
 * Registers its GameObject with the PostEffectOutline on the main camera at Awake, also in edit
 * mode, and unregisters it on destroy. The public methods toggle membership at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DrawOutline : MonoBehaviour
{
    private PostEffectOutline manager;

    // Interface
    private void Awake()
    {
        manager = CameraController.Instance.GetComponent<PostEffectOutline>();
        manager.AddToList(gameObject);
    }

    // Logic
    public void AddToOutlineList()
    {
        manager.AddToList(gameObject);
    }

    public void RemoveFromOutlineList()
    {
        manager.RemoveFromList(gameObject);
    }


    private void OnDestroy()
    {
        manager.RemoveFromList(gameObject);
    }
}
