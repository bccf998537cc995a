/*
 * Sizes a laser beam along this object's up axis, ending at the first physics hit within
 * maxLength, and kills any player that collides with the emitter. Update rebuilds the beam only
 * when it is flagged dirty: once at start, and again after each projection completes. UpdateLaser
 * stretches the Projectable's BoxCollider to the beam length and copies the collider's size and
 * center into the laser object's local scale and position.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Projectable))]
public class LaserEmitter : Mech
{
    public Projectable projectable;
    public GameObject laser;
    public CameraController cameraController;
    public float maxLength = 5f;

    bool updateLaserDirty = true;

    private void Awake()
    {
        base.Awake();
        if (projectable == null)
        {
            projectable = GetComponent<Projectable>();
        }
        if (laser == null)
        {
            // GameObject.Find takes the first active object named Laser in the scene.
            laser = GameObject.Find("Laser");
        }
    }

    private void Start()
    {
        if (cameraController == null)
        {
            cameraController = CameraController.Instance;
        }

        Events.ProjectionCompleteEvent.AddListener(SetLaserUpdateDirty);
    }

    private void OnDestroy()
    {
        Events.ProjectionCompleteEvent.RemoveListener(SetLaserUpdateDirty);
    }

    private void SetLaserUpdateDirty()
    {
        updateLaserDirty = true;
    }

    private void Update()
    {
        if (updateLaserDirty)
        {
            UpdateLaser();
        }
    }

    private void OnCollisionEnter(Collision coll)
    {
        PlayerController player = coll.gameObject.GetComponent<PlayerController>();
        if (player)
        {
            player.Die();
        }
    }

    private void UpdateLaser()
    {
        updateLaserDirty = false;
        var boxCollider = projectable.boxCollider;
        Vector3 laserDir = transform.up;
        Vector3 boxColliderPos = transform.position;
        float length = maxLength;

        // The ray starts 0.1 units behind the emitter along the beam, but the length is still
        // measured from the emitter's position.
        Vector3 rayPos = boxColliderPos - laserDir * 0.1f;
        RaycastHit hit;
        if (Physics.Raycast(rayPos, laserDir, out hit, maxLength))
        {
            length = Vector3.Distance(boxColliderPos, hit.point);
        }

        Vector3 size = boxCollider.size;
        // Collider size is in local units, so the world length is divided by the local y scale;
        // length 3 with scale.y 2 gives size.y 1.5.
        size.y = length / transform.localScale.y;
        boxCollider.size = size;
        Vector3 center = boxColliderPos + laserDir * length / 2f;
        // The beam midpoint is computed in world space and converted to local space for the
        // collider center.
        boxCollider.center = transform.InverseTransformPoint(center);

        laser.GetComponent<MeshRenderer>().enabled = true;
        laser.transform.localScale = boxCollider.size;
        laser.transform.localPosition = boxCollider.center;
    }

}
