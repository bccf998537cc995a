/*
 * A circuit tile that lights up when it links to a visible source tile through ports that meet on
 * screen. Every live circuit registers in a static list. The first registration subscribes
 * UpdateConnections to the projection-complete event, which runs a breadth-first search from
 * visible sources and passes the result to SetConnectivity. SetConnectivity recolours meshes and
 * toggles particles at once but only flags the change for later. Update then acts on that flag for
 * destination tiles, focusing the camera and activating targets on connect, or deactivating them
 * on disconnect. Non-resettable destinations fire once and may hide themselves through their
 * Appear component.
 */
using DG.Tweening;
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;

public class Circuit : Mech
{
    static Dictionary<MechType, List<Vector2>> PortOffsets;

    public enum MechType
    {
        Src = 0,
        Dst = 1,
        I = 2,
        L,
        T,
        Cross,
        None = -1
    }

    [HideInEditor]
    public Projectable projectable;
    [HideInEditor]
    public CameraController cameraController;

    public MechType mechType = MechType.None;

    [HideInEditor]
    public bool isConnected = false;
    [HideInEditor]
    public MeshRenderer[] meshesRenderers;
    public bool isResettable = true;

    public OrthoIso.FocusEnum focusType = OrthoIso.FocusEnum.Both;


    public static Color DeactiveColor;
    public static Color ActiveColor;
    private int m_colorID = -1;

    MaterialPropertyBlock m_prop;

    [HideInEditor]
    public List<ParticleSystem> particles = new List<ParticleSystem>();

    public List<Target> targets = new List<Target>();

    static Circuit()
    {
        PortOffsets = new Dictionary<MechType, List<Vector2>> {
            { MechType.Src, new List<Vector2>() {
                new Vector2(0, 0.5f),
                new Vector2(0.5f, 0),
                new Vector2(0, -0.5f),
                new Vector2(-0.5f, 0),
            } },
            { MechType.Dst, new List<Vector2>() {
                new Vector2(0, 0.5f),
                new Vector2(0.5f, 0),
                new Vector2(0, -0.5f),
                new Vector2(-0.5f, 0),
            } },
            { MechType.I, new List<Vector2>() {
                new Vector2(0, 0.5f),
                new Vector2(0, -0.5f),
            } },
            { MechType.L, new List<Vector2>() {
                new Vector2(0, 0.5f),
                new Vector2(0.5f, 0),
            } },
            { MechType.T, new List<Vector2>() {
                new Vector2(0, 0.5f),
                new Vector2(0.5f, 0),
                new Vector2(0, -0.5f),
            } },
            { MechType.Cross, new List<Vector2>() {
                new Vector2(0, 0.5f),
                new Vector2(0.5f, 0),
                new Vector2(0, -0.5f),
                new Vector2(-0.5f, 0),
            } },
        };

        DeactiveColor = new Color(0f, 0f, 0.14117648f);
        ActiveColor = new Color(0.6784314f, 1f, 0.18431373f);
    }

    protected override void Awake()
    {
        base.Awake();

        if (projectable == null)
        {
            projectable = GetComponent<Projectable>();
        }

        meshesRenderers = GetComponentsInChildren<MeshRenderer>();

        m_colorID = Shader.PropertyToID("_Color");
        m_prop = new MaterialPropertyBlock();

        // A child named "Mesh" is required here. The lookup includes inactive particle systems, so
        // UpdateParticles can reactivate them on connect.
        particles.AddRange(transform.Find("Mesh").GetComponentsInChildren<ParticleSystem>(true));

        // This applies the current isConnected value, normally false, so a tile starts in the
        // inactive colour with its particles off.
        UpdateVFX();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (cameraController == null)
        {
            cameraController = CameraController.Instance;
        }

        // Before any projection runs, only a visible source counts as connected.
        ResetConnectivity();

        circuits.Add(this);
        // Only the first circuit to register subscribes the static handler, and the last one
        // destroyed unsubscribes it. So UpdateConnections runs once per event however many
        // circuits exist.
        if (circuits.Count == 1)
        {
            Events.ProjectionCompleteEvent.AddListener(UpdateConnections);
        }
    }

    void OnDestroy()
    {
        circuits.Remove(this);
        if (circuits.Count == 0)
        {
            Events.ProjectionCompleteEvent.RemoveListener(UpdateConnections);
        }
    }

    static List<Circuit> circuits = new List<Circuit>();

    /// <summary>
    /// After a projection, spread the connection from the visible sources along the circuits whose ports meet on screen.
    /// </summary>
    static void UpdateConnections()
    {
        // Every circuit's screen ports are refreshed first, because IsConnectedWith compares the
        // cached lists. Sources seed the search without the IsVisible facing check that other
        // tiles must pass.
        var connected = new HashSet<Circuit>();
        var open = new Queue<Circuit>();
        foreach (var c in circuits)
        {
            c.UpdatePorts();
            if (c.mechType == MechType.Src && c.projectable.isVisible)
            {
                connected.Add(c);
                open.Enqueue(c);
            }
        }

        while (open.Count > 0)
        {
            var curr = open.Dequeue();
            foreach (var c in circuits)
            {
                // Each dequeued tile scans all circuits. A tile joins only if it faces the camera,
                // its projectable is visible and one of its ports meets one of the current tile's
                // ports.
                if (!connected.Contains(c) && c.IsVisible() && c.projectable.isVisible && curr.IsConnectedWith(c))
                {
                    connected.Add(c);
                    open.Enqueue(c);
                }
            }
        }

        foreach (var c in circuits)
        {
            // Every circuit is set, so any tile the search no longer reaches turns off.
            c.SetConnectivity(connected.Contains(c));
        }
    }

    bool connectStatusChanged = false;
    bool isDstUsed = false;
    
    // Update is called once per frame
    void Update()
    {
        // Only destination tiles react here, and isDstUsed makes a non-resettable destination
        // ignore every change after its first connect.
        if (mechType == MechType.Dst && connectStatusChanged && !isDstUsed)
        {
            connectStatusChanged = false;
            if (isConnected)
            {
                if (!isResettable)
                {
                    isDstUsed = true;
                }

                OnDstConnect();
            }
            else if (isResettable)
            {
                // Only resettable destinations undo their targets on disconnect.
                DeactivateTargets();
            }
        }
    }

    public void ResetConnectivity()
    {
        SetConnectivity(mechType == MechType.Src && projectable.isVisible);
    }

    public void SetConnectivity(bool connect)
    {
        // Setting the same value again doesn't retrigger the effects or the handling in Update.
        if (isConnected != connect)
        {
            isConnected = connect;

            UpdateVFX();

            connectStatusChanged = true;
        }
    }

    private void UpdateVFX()
    {        
        UpdateColor();
        UpdateParticles();
    }

    List<Vector2> currPorts = new List<Vector2>();
    public bool IsConnectedWith(Circuit other)
    {
        foreach (var port in currPorts)
        {
            foreach (var targetPort in other.currPorts)
            {
                // The 0.1 threshold applies to squared distance, so ports closer than about 0.316
                // screen units meet. Two tiles one cell apart have facing half-cell ports at
                // distance 0.
                if ((port - targetPort).sqrMagnitude < 0.1f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void UpdatePorts()
    {
        currPorts.Clear();
        var screenCoords = OrthoIso.Utility.WorldToScreen(transform.position);

        // Rounding the axes to integer vectors snaps rotated tiles to the grid, and zeroing z
        // leaves a two-dimensional screen basis.
        var xb = OrthoIso.Utility.WorldToScreen(Vector3Int.RoundToInt(transform.right));
        var yb = OrthoIso.Utility.WorldToScreen(Vector3Int.RoundToInt(transform.forward));
        xb.z = yb.z = 0;

        foreach (var offset in PortOffsets[mechType])
        {
            // convert to screen coordinates
            var offsetInScreen = OrthoIso.Utility.MultiplyBasis(offset, xb, yb);
            // Each offset is first mapped through the tile's xb/yb basis and then moved by the
            // screen position of the tile's centre.
            offsetInScreen.x += screenCoords.x;
            offsetInScreen.y += screenCoords.y;
            currPorts.Add(offsetInScreen);
        }
    }

    public bool IsVisible()
    {
        // A tile counts as visible only when its up axis gives FACE for the camera's current view.
        return Quad.GetQuadFacingByUp(transform.up, cameraController.currView) == QuadFacing.FACE;
    }

    private void UpdateColor()
    {
        var color = isConnected ? ActiveColor : DeactiveColor;
        foreach (var mr in meshesRenderers)
        {
            // Reading each renderer's existing block first means only _Color is overwritten, and
            // the renderer's other per-renderer values are kept.
            mr.GetPropertyBlock(m_prop);
            m_prop.SetColor(m_colorID, color);
            mr.SetPropertyBlock(m_prop);
        }
    }

    private void UpdateParticles()
    {
        if (isConnected)
        {
            foreach (var ps in particles)
            {
                ps.gameObject.SetActive(true);
                ps.Play();
            }
        }
        else
        {
            foreach (var ps in particles)
            {
                ps.Stop();
                // Clear removes particles that are still alive, so none linger after the tile
                // turns off.
                ps.Clear();
                ps.gameObject.SetActive(false);
            }
        }
    }

    private void OnDstConnect() {
        // With no targets there is no focus, no disappear and no connect sound.
        if (targets.Count == 0) { return; }

        Vector3 targetsCenter = Vector3.zero;

        int count = 0;
        Vector3 selfPos;
        foreach (var target in targets)
        {
            // For Self and Target focus, targets activate before the camera moves, and
            // ActivateTargets is still passed as the focus callback below.
            if (focusType != OrthoIso.FocusEnum.Both)
            {
                target.Activate();
            }

            // target.obj is cast to MonoBehaviour for its position, and the centre is the average
            // of these positions. For example, targets at (0,0,0) and (2,0,4) give (1,0,2).
            targetsCenter += (target.obj as MonoBehaviour).transform.position;
            ++count;
        }

        targetsCenter /= count;
        selfPos = transform.position;

        switch (focusType)
        {
            case OrthoIso.FocusEnum.Self:
                // Self: the camera focuses on this tile, then the combined delegate runs
                // TryDisappear and then ActivateTargets.
                Events.FocusEvent.Invoke(new OrthoIso.FocusInfo(selfPos, (System.Action)TryDisappear + ActivateTargets));
                break;
            case OrthoIso.FocusEnum.Target:
                // Target: the disappear runs at once, then the camera moves to the targets'
                // centre.
                TryDisappear();
                Events.FocusEvent.Invoke(new OrthoIso.FocusInfo(targetsCenter, ActivateTargets));
                break;
            case OrthoIso.FocusEnum.Both:
                // Both: the focus on this tile carries TryDisappear and a nested FocusInfo for the
                // targets' centre with ActivateTargets.
                Events.FocusEvent.Invoke(new OrthoIso.FocusInfo(selfPos, TryDisappear, new OrthoIso.FocusInfo(targetsCenter, ActivateTargets)));
                break;
            default:
                break;
        }

        Events.SEOnceEvent.Invoke(SoundType.CircuitConnect);
    }

    private void ActivateTargets()
    {
        foreach (var target in targets)
        {
            target.Activate();
        }
    }

    private void DeactivateTargets()
    {
        foreach (var target in targets)
        {
            target.Deactivate();
        }
    }

    private void TryDisappear() {
        // Only a non-resettable tile with an Appear component disappears. With isDisappear true,
        // Activate hides it, and with false, Deactivate hides it, so both branches hide the tile.
        if (isResettable) { return;  }

        Appear appear = GetComponent<Appear>();
        if (appear == null) { return; }

        if (appear.isDisappear)
        {
            appear.Activate();
        }
        else
        {
            appear.Deactivate();
        }
    }
}
