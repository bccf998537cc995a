/*
 * Drives the game frame by frame through Host to check journals, hints, the finish dolly and
 * foliage, appear effects, the VFX trigger and the camera's post effects. Each test builds its
 * level inside a Play.Flat or Play.Start callback with the Layout helpers. It then presses keys
 * and advances time, and asserts on components, material values and the static InputManager locks.
 * The Journal and Hint builders are called only inside those callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OrthoIso;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CollectibleAndEffectTests
{
    /// <summary>
    /// Holds D and steps frames until done returns true or 600 frames pass, then releases D.
    /// Running out is not an error here, so a walk that never arrives fails in the next assertion.
    /// </summary>
    static void WalkRightUntil(Func<bool> done)
    {
        Host.Press(KeyCode.D);
        for (int i = 0; i < 600 && !done(); i++) Host.Frame();
        Host.Release(KeyCode.D);
    }

    /// <summary>
    /// Places a journal at (x, 1, 0) as a trigger box with a Mesh child, a FinishDolly and a
    /// Projectable beside the Journal. key stays null unless passed, which in J23 happens only for
    /// ShowHint.
    /// </summary>
    static Journal Journal(int x, CollectType type, string key = null)
    {
        var go = Layout.Child(Layout.Root, "Journal", typeof(BoxCollider), typeof(FinishDolly));
        go.transform.position = new Vector3(x, 1, 0);
        go.GetComponent<BoxCollider>().isTrigger = true;
        Layout.Child(go.transform, "Mesh", typeof(MeshFilter), typeof(MeshRenderer));
        var j = go.AddComponent<Journal>();
        j.type = type;
        j.dialogueKey = key;
        go.AddComponent<Projectable>();
        return j;
    }

    // Walking through ShowHint, HintLeft and UnlockLeft journals: F shows the configured page, leaving clears it, swipe hint and view unlock follow.
    [Fact]
    public void J23_JournalShowsPageSwipesHintAndUnlocksViewByType()
    {
        try
        {
            Play.Flat(8, () =>
            {
                Journal(2, CollectType.ShowHint, "Journal_1");
                Journal(4, CollectType.HintLeft);
                Journal(6, CollectType.UnlockLeft);
            });
            var p = PlayerController.Instance;
            var text = GameObject.Find("Dialogue").GetComponent<Text>();
            // Both recorders are compared with arrays below, so they keep each event's argument in
            // the order raised.
            var inJournal = Play.Record(Events.InJournalEvent);
            var swipes = Play.Record(Events.SwipeHintEvent);
            Assert.True(InputManager.leftViewLocked && InputManager.isoViewLocked);
            // The walk stops on the first journal at x 2, so the entry event has fired once and
            // nothing has been left yet.
            WalkRightUntil(() => p.journal != null);
            Assert.Equal(new[] { true }, inJournal);
            Host.Tap(KeyCode.F);
            Host.Advance(1.1f);
            Assert.Equal("Turn the view with Q and E.\nBlocks that line up on screen can be walked.", text.text);
            Assert.Equal(1, text.color.a);
            // Past x 6.8 the player has crossed the HintLeft and UnlockLeft journals and left all
            // three, so the page must be cleared to alpha 0.
            WalkRightUntil(() => p.transform.position.x > 6.8f);
            Host.Advance(1.1f);
            Assert.Null(p.journal);
            Assert.Equal(0, text.color.a);
            // Only the left lock is cleared, by the UnlockLeft journal; the iso lock stays set
            // until finally restores both for other tests.
            Assert.Equal(new[] { View.LEFT, View.NONE }, swipes);
            Assert.False(InputManager.leftViewLocked);
            Assert.True(InputManager.isoViewLocked);
            Events.ShowPageEvent.Invoke("No such page");
            Assert.Equal("No such page", text.text);
        }
        finally { InputManager.leftViewLocked = InputManager.isoViewLocked = false; }
    }

    /// <summary>
    /// Puts a trigger hint one unit above a new block at (x, 0, 0), with its quad turned 90° about
    /// Y. One material is added per InputType name, and J24 expects the quad to end up with an
    /// instance of the one named Keyboard.
    /// </summary>
    static Hint Hint(int x, View view, HintType type)
    {
        var go = Layout.Child(Layout.Block(new Vector3Int(x, 0, 0)).transform, "Hint", typeof(BoxCollider));
        go.transform.localPosition = Vector3.up;
        go.GetComponent<BoxCollider>().isTrigger = true;
        var quad = Layout.Child(go.transform, "Quad", typeof(MeshRenderer));
        quad.transform.rotation = Quaternion.Euler(0, 90, 0);
        quad.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Hint"));
        var h = go.AddComponent<Hint>();
        h.activeView = view;
        h.hintType = type;
        foreach (var n in Enum.GetNames(typeof(InputType))) h.platformMats.Add(new Material(Shader.Find("Hint")) { name = n });
        return h;
    }

    // A FRONT hint fades in with the keyboard material and ratio facing the camera, fades out on leaving; a LEFT hint stays hidden; carrying keeps its world scale at one.
    [Fact]
    public void J24_HintFadesInForItsViewAndFadesOutOnLeaving()
    {
        Hint front = null, left = null;
        Play.Flat(7, () =>
        {
            front = Hint(2, View.FRONT, HintType.BUTTON);
            left = Hint(4, View.LEFT, HintType.CARRYABLE);
        });
        var quad = front.myQuad;
        Assert.False(quad.enabled);
        WalkRightUntil(() => front.playerInside);
        // 0.3 s after entering, the quad must be on at full alpha with its aspect scale, facing
        // along the camera's forward within 0.1°.
        Host.Advance(0.3f);
        Assert.True(quad.enabled);
        Assert.Equal("Keyboard (Instance)", quad.sharedMaterial.name);
        Assert.Equal(1, quad.sharedMaterial.color.a);
        Assert.Equal(new Vector3(1, 0.4f, 0.25f), quad.transform.localScale);
        Assert.True(Vector3.Angle(CameraController.Instance.transform.forward, quad.transform.forward) < 0.1f);
        // Past x 4.5 the player is inside the LEFT hint, which stays hidden in this view, and the
        // FRONT hint has turned off.
        WalkRightUntil(() => PlayerController.Instance.transform.position.x > 4.5f);
        Assert.True(left.playerInside);
        Assert.False(left.myQuad.enabled);
        Assert.False(quad.enabled);
        Assert.Equal(0, quad.sharedMaterial.color.a);
        // Halving the block's scale must give the hint a local scale of 2, so its world scale
        // stays 0.5 × 2 = 1. The event is raised twice and the result is still 2, not 4, so the
        // scale is set rather than multiplied.
        left.transform.parent.localScale = Vector3.one * 0.5f;
        Events.CarryChangeEvent.Invoke(CarryState.Carrying);
        Events.CarryChangeEvent.Invoke(CarryState.Carrying);
        Assert.Equal(Vector3.one * 2, left.transform.localScale);
        Assert.Equal(Vector3.one, front.transform.localScale);
    }

    // The finish mesh bobs and sways around its offset; Foliage puts its instance id in the property block and gives its renderer centre.
    [Fact]
    public void J25_FinishDollyBobsMeshAndFoliageGivesInstanceIdAndCentre()
    {
        Foliage foliage = null;
        Play.Start(() =>
        {
            // The finish goes at (3, 1, 0), the offset the dolly must move around.
            Layout.Level(new Vector3Int(0, 1, 0), new Vector3Int(3, 1, 0));
            Layout.Path(Vector3Int.zero, new Vector3Int(3, 0, 0));
            var go = Layout.Child(Layout.Root, "Grass");
            // Grass at (1, 1, 0) with its mesh 0.3 higher gives the expected centre (1, 1.3, 0),
            // which is the mesh's position and not the object's.
            go.transform.position = new Vector3(1, 1, 0);
            Layout.Child(go.transform, "Mesh", typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = new Vector3(0, 0.3f, 0);
            foliage = go.AddComponent<Foliage>();
        });
        var dolly = Finish.Instance.GetComponent<FinishDolly>();
        var heights = new List<float>();
        // Each sample comes 1.5 s after the last. With t the current Time.time, the mesh must sit
        // 0.1 × sin(t) above the offset and point along (0.1 sin t, 1, 0.1 cos t).
        for (int i = 0; i < 2; i++)
        {
            Host.Advance(1.5f);
            float t = Time.time;
            Assert.Equal(new Vector3(3, 1, 0), dolly.offset);
            Assert.True(Vector3.Distance(dolly.offset + Vector3.up * 0.1f * Mathf.Sin(t), dolly.mesh.position) < 1e-4f);
            Assert.True(Vector3.Angle(new Vector3(0.1f * Mathf.Sin(t), 1, 0.1f * Mathf.Cos(t)), dolly.mesh.forward) < 0.1f);
            heights.Add(dolly.mesh.position.y);
        }
        Assert.NotEqual(heights[0], heights[1]);
        var block = new MaterialPropertyBlock();
        foliage.GetComponentInChildren<Renderer>().GetPropertyBlock(block);
        Assert.Equal(foliage.gameObject.GetInstanceID(), block.GetFloat("_InstanceID"));
        Assert.Equal(new Vector3(1, 1.3f, 0), foliage.GetCenter());
    }

    // AppearParticle rewinds, shows mesh and spark, unlocks after the spark; AppearAnimator sets Direction; ParticleReverse grows and ungrows.
    [Fact]
    public void J26_AppearEffectsRewindParticlesShowMeshAndCompleteAfterSpark()
    {
        Appear particle = null, animated = null;
        ParticleReverse seed = null;
        Play.Flat(6, () =>
        {
            particle = Layout.Block(new Vector3Int(2, 1, 1), typeof(Appear), typeof(AppearParticle)).GetComponent<Appear>();
            Layout.AppearFx(particle.transform);
            animated = Layout.Block(new Vector3Int(3, 1, 1), typeof(Appear), typeof(AppearAnimator)).GetComponent<Appear>();
            Layout.Child(animated.transform, "Door", typeof(Animator));
            var s = Layout.Child(Layout.Root, "Seed", typeof(MeshFilter), typeof(MeshRenderer));
            var main = Layout.Child(s.transform, "Particle", typeof(ParticleSystem)).GetComponent<ParticleSystem>().main;
            // The seed's particle lasts 0.505 s, so its mesh must be off at 0.3 s and on at 0.6 s.
            main.duration = 0.505f;
            seed = s.AddComponent<ParticleReverse>();
        });
        var unit = particle.transform.Find("AppearFx");
        var rewind = unit.Find("ParticleRewind").GetComponent<ParticleSystem>();
        var spark = unit.Find("ParticleSpark").GetComponent<ParticleSystem>();
        var mesh = unit.Find("Mesh").GetComponent<MeshRenderer>();
        var proj = particle.GetComponent<Projectable>();
        var rewindMain = rewind.main;
        rewindMain.simulationSpeed = 10;
        var sparkMain = spark.main;
        sparkMain.startLifetime = 0.5f;
        Assert.False(mesh.enabled);
        particle.Activate();
        Host.Advance(0.1f);
        float t1 = rewind.time;
        Host.Advance(0.1f);
        // Over 0.1 s at simulation speed 10, the rewind time must drop by at least 0.5 but stay at
        // or above 1. This shows it runs backwards and has not yet finished.
        Assert.InRange(rewind.time, 1, t1 - 0.5f);
        Assert.False(mesh.enabled);
        Host.Advance(0.4f);
        // At 0.6 s the mesh shows and the spark plays while the block is still locked. After
        // another 0.5 s, the spark's lifetime, the lock is gone.
        Assert.True(mesh.enabled && spark.isPlaying && proj.isLockedByAppear);
        Host.Advance(0.5f);
        Assert.False(proj.isLockedByAppear);
        particle.Deactivate();
        Assert.False(mesh.enabled);

        var animator = animated.GetComponentInChildren<Animator>();
        animated.Activate();
        // The Animator stub gives 0 for an unset float, so a 1 here shows that Activate set
        // Direction. This effect never locks the block.
        Assert.Equal(1, animator.GetFloat("Direction"));
        Assert.False(animated.GetComponent<Projectable>().isLockedByAppear);
        animated.Deactivate();
        Assert.Equal(-1, animator.GetFloat("Direction"));
        animated.GetComponent<AppearAnimator>().SetDisappear(false);
        Assert.Equal(1, animator.GetFloat("Direction"));

        var seedMesh = seed.GetComponent<MeshRenderer>();
        int grown = 0, gone = 0;
        seed.ActivateEffect(() => grown++);
        Host.Advance(0.3f);
        Assert.False(seedMesh.enabled);
        Host.Advance(0.3f);
        Assert.True(seedMesh.enabled);
        Assert.Equal(1, grown);
        seed.DeactivateEffect(() => gone++);
        // DeactivateEffect hides the mesh at once, and its callback runs exactly once within 0.6
        // s.
        Assert.False(seedMesh.enabled);
        Host.Advance(0.6f);
        Assert.Equal(1, gone);
    }

    // PlayEffect starts each unit after its delay; StopEffect stops all.
    [Fact]
    public void J27_VFXTriggerStartsUnitsAfterTheirDelaysAndStopsThem()
    {
        VFXTrigger trigger = null;
        Play.Start(() =>
        {
            trigger = new GameObject("VFX").AddComponent<VFXTrigger>();
            trigger.units = new List<VFXUnit>();
            // The delays are 0 and 0.5 s, so at 0.1 s only the first unit plays and at 0.6 s both
            // do.
            foreach (var delay in new[] { 0f, 0.5f })
            {
                var unit = Layout.Child(trigger.transform, "Unit", typeof(ParticleSystem)).AddComponent<VFXUnit>();
                unit.delayTime = delay;
                trigger.units.Add(unit);
            }
        });
        var ps = trigger.units.Select(u => u.GetComponent<ParticleSystem>()).ToArray();
        trigger.PlayEffect();
        Host.Advance(0.1f);
        Assert.Equal(new[] { true, false }, ps.Select(p => p.isPlaying));
        Host.Advance(0.5f);
        Assert.Equal(new[] { true, true }, ps.Select(p => p.isPlaying));
        trigger.StopEffect();
        Assert.Equal(new[] { false, false }, ps.Select(p => p.isPlaying));
    }

    // Level-start mosaic with frozen input, pause blur, outline list and render, depth camera following, UI water waves.
    [Fact]
    public void J28_PostEffectsMosaicBlurOutlineDepthCameraAndWater()
    {
        RawImage water = null;
        Camera depth = null;
        GameObject outlined = null;
        Play.Start(() =>
        {
            Layout.Level(new Vector3Int(0, 1, 0), new Vector3Int(3, 1, 0));
            Layout.Path(Vector3Int.zero, new Vector3Int(3, 0, 0));
            water = Layout.Child(GameObject.Find("HUD").transform, "Water", typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
            water.material = new Material(Shader.Find("UI/Water"));
            water.gameObject.AddComponent<UIWater>();
            depth = new GameObject("Depth Camera", typeof(Camera), typeof(DepthCameraController)).GetComponent<Camera>();
            outlined = Layout.Child(Layout.Root, "Outlined", typeof(MeshRenderer));
            Layout.Child(outlined.transform, "Part", typeof(MeshRenderer));
            outlined.AddComponent<DrawOutline>();
        });
        var cam = CameraController.Instance;
        // Halfway through the level-start mosaic the step must be near 250, with blur and the
        // movement lock on. 0.1 s past the end it equals MosaicStepMax and both are off.
        Host.Advance(Var.MosaicTimeIn / 2);
        Assert.InRange(cam.mosaic.step, 240, 260);
        Assert.True(cam.mosaic.needBlur && InputManager.moveLocked);
        Host.Advance(Var.MosaicTimeIn / 2 + 0.1f);
        Assert.Equal(Var.MosaicStepMax, cam.mosaic.step);
        Assert.False(cam.mosaic.needBlur || InputManager.moveLocked);

        Host.Tap(KeyCode.Escape);
        Host.Frame();
        Assert.True(cam.screenBlur.needBlur);
        Host.Tap(KeyCode.Escape);
        Host.Frame();
        Assert.False(cam.screenBlur.needBlur);

        var outline = cam.GetComponent<PostEffectOutline>();
        // The list holds both MeshRenderers, the object's and its child's. One frame after the
        // object is destroyed it must be empty.
        Assert.Equal(outlined.GetComponentsInChildren<MeshRenderer>(), outline.outlineRenderers);
        Assert.Equal(Screen.width, Shader.GetGlobalTexture("_DebugTexture").width);
        Assert.Equal(1, Shader.GetGlobalFloat("_NeedRemoveOutline"));
        UnityEngine.Object.Destroy(outlined);
        Host.Frame();
        Assert.Empty(outline.outlineRenderers);

        // The depth camera renders into a 1920 × 1080 target with depth 20 and follows the main
        // camera's position.
        Assert.Equal((1920, 1080, 20), (depth.targetTexture.width, depth.targetTexture.height, depth.targetTexture.depth));
        Assert.Same(depth.targetTexture, Shader.GetGlobalTexture("_DepthTexture"));
        Assert.Equal(cam.transform.position, depth.transform.position);

        var mat = water.material;
        var start = mat.GetVector("_startPos");
        Assert.InRange(start.x, 0.2f, 0.8f);
        Assert.Equal(Time.time * 0.3f, mat.GetFloat("_curWaveDis"), 1);
        // Advancing to Time.time 4.2 passes the restart at 4 s. The wave distance becomes (4.2 −
        // 4) × 0.3 = 0.06, checked to one decimal place, and the start position moves.
        Host.Advance(4.2f - Time.time);
        Assert.Equal((Time.time - 4) * 0.3f, mat.GetFloat("_curWaveDis"), 1);
        Assert.NotEqual(start, mat.GetVector("_startPos"));

        // without a player the outline still renders the scene
        Play.Start(() => Layout.Camera());
        Host.Frame();
        Assert.NotNull(CameraController.Instance.GetComponent<PostEffectOutline>().OutLineMat.GetTexture("_BaseTex"));
    }
}
