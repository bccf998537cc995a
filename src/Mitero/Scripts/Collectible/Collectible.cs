/*
 * Base for level pickups. Awake fills any reference left unassigned in the inspector from the same
 * object: its Projectable, its FinishDolly and its child named Mesh. Subclasses should call
 * base.Awake first.
 */
using UnityEngine;

public class Collectible : MonoBehaviour
{
    [HideInInspector] public Projectable parentBlock;
    [HideInInspector] public Transform mesh;
    [HideInInspector] public Projectable myProj;
    [HideInInspector] public FinishDolly dollyScript;

    // Interface
    protected virtual void Awake()
    {
        if(myProj == null)
        {
            myProj = GetComponent<Projectable>();
        }
        if(mesh == null)
        {
            mesh = transform.Find("Mesh");
        }
        if(dollyScript == null)
        {
            dollyScript = GetComponent<FinishDolly>();
        }
    }
}
