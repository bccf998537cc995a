using UnityEngine;

/// <summary>
/// Base class for any actionable machines in the game.
/// </summary>
public class Mech : MonoBehaviour
{
    [HideInEditor] public bool isCarried;
    [HideInEditor] public Transform mesh;
    [HideInEditor] public Projectable myProj;

    /// <summary>
    /// Initialize necessary variables.
    /// </summary>
    protected virtual void Awake()
    {
        // Serialized references win, and lookup happens only when they are unset. mesh stays null
        // without a child named "Mesh".
        if (myProj == null)
        {
            myProj = GetComponent<Projectable>();
        }
        if (mesh == null)
        {
            mesh = transform.Find("Mesh");
        }
    }

}
