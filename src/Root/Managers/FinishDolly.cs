/*
 * Makes a child mesh bob up and down around a stored base position and sway its facing direction
 * in a circle, both driven each frame by sine and cosine of game time.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class FinishDolly : MonoBehaviour
{
    [SerializeField]
    public Transform mesh;
    public float dollyCoeficient = 0.1f;

    public Vector3 offset;

    void Awake()
    {
        if(mesh == null) { mesh = transform.Find("Mesh"); }
        // The base position comes from this object's own world position at Awake, and SetOffset
        // replaces it later.
        offset = transform.position;
    }

    void Update()
    {
        if (mesh != null)
        {
            // With dollyCoeficient 0.1 the mesh moves up to 0.1 units above and below the base,
            // one full cycle every 2π seconds.
            Vector3 meshOffset = offset + Vector3.up * dollyCoeficient * Mathf.Sin(Time.time);
            // Forward stays mostly upward, with its x/z tilt of length dollyCoeficient turning in
            // a circle over time.
            Vector3 meshRotation = new Vector3(dollyCoeficient * Mathf.Sin(Time.time), 1, dollyCoeficient * Mathf.Cos(Time.time));
            mesh.position = meshOffset;
            mesh.forward = meshRotation;
        }
    }

    public void SetOffset(Vector3 newOffset)
    {
        offset = newOffset;
    }
}
