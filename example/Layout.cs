// The scenes of the example, laid out in code as the game's scenes hold them (the layouts in shared/JOBS.md).
// The tests build their levels from the same parts.
using System;
using OrthoIso;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds levels from code. Root must be set by Level before any Block or Finish is made, since
/// they are parented to it.
/// </summary>
public static class Layout
{
    public static readonly string[] Scenes =
    {
        "Assets/Scenes/1-1 First Steps.unity",
        "Assets/Scenes/1-2 Next Steps.unity",
    };

    /// <summary>
    /// Top finds blocks only under "/Root", so blocks made while Root is null are not found by it.
    /// </summary>
    public static Transform Root;

    /// <summary>Lays out the scene that the engine loads.</summary>
    public static void Build(Scene scene)
    {
        // Level comes first because it creates the Root that every block below is parented to.
        Level(new Vector3Int(0, 1, 0), new Vector3Int(5, 1, 2));
        Path(new Vector3Int(0, 0, 0), new Vector3Int(2, 0, 0));
        Path(new Vector3Int(2, 0, 1), new Vector3Int(2, 0, 2));
        Block(new Vector3Int(4, 0, 2), typeof(Carryable));
        // Equal ends make a single block at (5,0,2).
        Path(new Vector3Int(5, 0, 2), new Vector3Int(5, 0, 2));
        // The Appear block at (3,0,2) fills the gap between (2,0,2) and (4,0,2). With isDisappear
        // left false, it starts hidden.
        var hidden = Block(new Vector3Int(3, 0, 2), typeof(Appear), typeof(AppearParticle));
        AppearFx(hidden.transform);
        // A non-resettable button locks itself after the first press and so never releases. Once
        // shown, the hidden block stays.
        Button(Top(new Vector3Int(1, 0, 0)), hidden.GetComponent<Appear>()).isResettable = false;
    }

    /// <summary>Root, player, finish, camera, managers and HUD of a play-mode level.</summary>
    public static void Level(Vector3Int playerStart, Vector3Int finishPos, View initView = View.FRONT)
    {
        // Each call replaces Root; earlier blocks stay under the old one.
        Root = new GameObject("Root").transform;
        // first, so that its Awake sets the camera's initView before the camera's Awake reads it
        var map = new GameObject("MapInitiator").AddComponent<MapInitiator>();
        map.playerStartPos = playerStart;
        map.finishPos = finishPos;
        map.initView = initView;
        Player();
        Finish();
        Camera();
        new GameObject("InvisibleManager", typeof(InvisibleManager));
        new GameObject("InputManager", typeof(InputManager));
        Hud();
    }

    /// <summary>Blocks on every cell from a to b.</summary>
    public static void Path(Vector3Int a, Vector3Int b)
    {
        // Bounds are inclusive and may come in either order. For example, (2,0,1) to (2,0,2) makes
        // two blocks.
        for (int x = Math.Min(a.x, b.x); x <= Math.Max(a.x, b.x); x++)
            for (int y = Math.Min(a.y, b.y); y <= Math.Max(a.y, b.y); y++)
                for (int z = Math.Min(a.z, b.z); z <= Math.Max(a.z, b.z); z++)
                    Block(new Vector3Int(x, y, z));
    }

    /// <summary>
    /// Each Euler rotation turns the quad's local up (TOP is identity) toward its face. It must
    /// agree with Quad.GetUpByQuad(dir), which places the quad, or the face is turned wrong.
    /// </summary>
    static readonly (QuadDir dir, Vector3 euler)[] Quads =
    {
        (QuadDir.TOP, Vector3.zero), (QuadDir.BOTTOM, new Vector3(180, 0, 0)),
        (QuadDir.FRONT, new Vector3(-90, 0, 0)), (QuadDir.BACK, new Vector3(90, 0, 0)),
        (QuadDir.LEFT, new Vector3(0, 0, 90)), (QuadDir.RIGHT, new Vector3(0, 0, -90)),
    };

    /// <summary>A block under Root: Block, Projectable, a trigger box and six quads, each with a collider and a "Mesh".</summary>
    public static GameObject Block(Vector3Int pos, params Type[] extra)
    {
        // The name holds Vector3Int.ToString, which Top matches. Two blocks on one cell share a
        // name, and Find returns only one.
        var go = new GameObject("Block " + pos);
        // held inactive until its quads are in place, so that every Awake sees the whole block, as in a scene
        go.SetActive(false);
        go.transform.parent = Root;
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().isTrigger = true;
        foreach (var t in extra)
        {
            go.AddComponent(t);
        }
        // Block may already come in through extra. Its RequireComponent adds Projectable when it
        // is added.
        if (go.GetComponent<Block>() == null)
        {
            go.AddComponent<Block>();
        }
        foreach (var (dir, euler) in Quads)
        {
            var q = new GameObject(dir.ToString());
            q.transform.parent = go.transform;
            // Half a unit from the centre puts the quad on the block's surface.
            q.transform.position = go.transform.position + Quad.GetUpByQuad(dir) * 0.5f;
            q.transform.rotation = Quaternion.Euler(euler);
            var box = q.AddComponent<BoxCollider>();
            // With the centre at -0.05, the 0.1-thick box spans local y -0.1 to 0, flush with the
            // face and inside the block.
            box.size = new Vector3(1, 0.1f, 1);
            box.center = new Vector3(0, -0.05f, 0);
            q.AddComponent<Quad>();
            Child(q.transform, "Mesh", typeof(MeshFilter), typeof(MeshRenderer));
        }
        go.SetActive(true);
        return go;
    }

    /// <summary>The top quad of the block at pos.</summary>
    public static Transform Top(Vector3Int pos)
    {
        // Throws if no block exists at pos.
        return GameObject.Find("/Root/Block " + pos + "/TOP").transform;
    }

    /// <summary>A mech on a quad: Projectable, a trigger box and a "Mesh".</summary>
    public static T Mech<T>(Transform quad, string name) where T : Mech
    {
        var go = Child(quad, name, typeof(BoxCollider));
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.2f, 0.8f);
        Child(go.transform, "Mesh");
        // The quad is active, so the mech's Awake runs here and sees only the children made so
        // far.
        var mech = go.AddComponent<T>();
        go.AddComponent<Projectable>();
        return mech;
    }

    /// <summary>A button on a quad with a "Cap", switching the targets.</summary>
    public static Button Button(Transform quad, params MonoBehaviour[] targets)
    {
        var button = Mech<Button>(quad, "Button");
        Child(button.transform.Find("Mesh"), "Cap", typeof(MeshFilter), typeof(MeshRenderer));
        foreach (var t in targets)
        {
            button.targets.Add(new Target { obj = t });
        }
        return button;
    }

    /// <summary>An appear effect unit with its "ParticleRewind" and "ParticleSpark".</summary>
    public static void AppearFx(Transform parent)
    {
        var unit = Child(parent, "AppearFx");
        Child(unit.transform, "ParticleRewind", typeof(ParticleSystem));
        Child(unit.transform, "ParticleSpark", typeof(ParticleSystem));
        var mesh = Child(unit.transform, "Mesh", typeof(MeshFilter), typeof(MeshRenderer));
        unit.AddComponent<AppearParticleUnit>().SetMesh(mesh.GetComponent<MeshRenderer>());
    }

    public static PlayerController Player()
    {
        var go = new GameObject("Player");
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 0.25f;
        capsule.height = 0.5f;
        // Frozen rotation keeps the capsule upright under physics.
        go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        Child(go.transform, "Mesh", typeof(SkinnedMeshRenderer), typeof(Animator));
        var player = go.AddComponent<PlayerController>();
        player.blockHolder = Child(go.transform, "BlockHolder").transform;
        // Carried blocks tween to local zero, so they ride one unit above the player's origin.
        player.blockHolder.localPosition = Vector3.up;
        return player;
    }

    public static Finish Finish()
    {
        var go = new GameObject("Finish");
        go.transform.parent = Root;
        go.AddComponent<BoxCollider>().isTrigger = true;
        Child(go.transform, "Mesh", typeof(MeshFilter), typeof(MeshRenderer));
        go.AddComponent<FinishDolly>();
        go.AddComponent<Projectable>();
        return go.AddComponent<Finish>();
    }

    public static CameraController Camera()
    {
        var go = new GameObject("Main Camera", typeof(Camera), typeof(MosaicEffect), typeof(ScreenBlur), typeof(PostEffectOutline));
        return go.AddComponent<CameraController>();
    }

    /// <summary>The UI root: "HUD" (view text, input panel, pause button, dialogue) and "PauseMenu" (a UIList).</summary>
    public static UIManager Hud()
    {
        var ui = new GameObject("UIRoot");
        var hud = Child(ui.transform, "HUD", typeof(RectTransform), typeof(Canvas)).transform;
        Child(hud, "ViewText", typeof(RectTransform), typeof(Text));
        Child(hud, "Dialogue", typeof(RectTransform), typeof(Text), typeof(Dialogue));
        var panel = Child(hud, "InputPanel", typeof(RectTransform));
        Child(panel.transform, "JumpButton", typeof(RectTransform), typeof(UIButton));
        Child(panel.transform, "CarryButton", typeof(RectTransform), typeof(UIButton));
        panel.AddComponent<InputPanel>();
        Child(hud, "PauseButton", typeof(RectTransform), typeof(UIButton));

        var pause = Child(ui.transform, "PauseMenu", typeof(RectTransform), typeof(Canvas)).transform;
        var list = Child(pause, "List", typeof(RectTransform)).transform;
        Child(list, "Selector", typeof(RectTransform));
        var resume = Child(list, "Resume", typeof(RectTransform), typeof(UIButton));
        resume.GetComponent<UIButton>().onClick.AddListener(LevelLoader.ToggleGamePause);
        // 100 units above the list's centre.
        resume.transform.localPosition = new Vector3(0, 100, 0);
        var volume = Child(list, "Volume", typeof(RectTransform), typeof(Slider), typeof(UISlider));
        // Volume runs from 0 to 1.
        volume.GetComponent<Slider>().maxValue = 1;
        list.gameObject.AddComponent<UIList>();
        return ui.AddComponent<UIManager>();
    }

    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        // worldPositionStays false keeps the default local transform, which UI children under a
        // Canvas need.
        go.transform.SetParent(parent, false);
        return go;
    }
}
