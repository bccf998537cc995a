/*
 * Exercises the level mechanics: buttons, the laser, circuits, pieces, magnets and the Appear,
 * Mover, Rotator and Crumble targets, plus Target dispatch by interface and by method name. Each
 * test builds a level through Play.Flat or the Level helper, adding its mechanisms inside the
 * build callback so they exist before the level settles. It attaches recorders to Events with
 * Play.Record or Play.Count, then drives the game with Host key presses and time advances and
 * asserts on component state. The static flags the tests change (Var.RespawnPrevBlock,
 * InputManager.leftViewLocked) persist between tests, which run one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using OrthoIso;
using UnityEngine;
using Xunit;

public class MechTests
{
    /// <summary>
    /// Looks up a block's named quad by its scene path, e.g. Q(2, 0, 0, "FRONT") finds "/Root/Block
    /// (2, 0, 0)/FRONT"; GameObject.Find returns null for a missing path, so .transform then
    /// throws.
    /// </summary>
    static Transform Q(int x, int y, int z, string dir) => GameObject.Find($"/Root/Block ({x}, {y}, {z})/{dir}").transform;

    /// <summary>
    /// Builds a block carrying Appear and AppearParticle and gives it the appear effect; J20 shows
    /// such a block starts hidden and locked unless isDisappear is set.
    /// </summary>
    static Appear Hidden(Vector3Int pos)
    {
        var a = Layout.Block(pos, typeof(Appear), typeof(AppearParticle)).GetComponent<Appear>();
        Layout.AppearFx(a.transform);
        return a;
    }

    /// <summary>
    /// An object counts as shown only when its Projectable is in the manager's projSet and its
    /// BoxCollider is enabled; either one missing reads as hidden.
    /// </summary>
    static bool On(Component c) => InvisibleManager.Instance.projSet.Contains(c.GetComponent<Projectable>()) && c.GetComponent<BoxCollider>().enabled;

    /// <summary>
    /// Like Play.Flat with a chosen start view and a fixed six-block path from (0,0,0) to (5,0,0);
    /// extra runs inside the build so its objects exist before Settle.
    /// </summary>
    static void Level(View view, System.Action extra)
    {
        Play.Start(() =>
        {
            Layout.Level(new Vector3Int(0, 1, 0), new Vector3Int(9, 1, 0), view);
            Layout.Path(Vector3Int.zero, new Vector3Int(5, 0, 0));
            extra();
        });
        Play.Settle();
    }

    /// <summary>
    /// Waits 0.2 s, holds the view key for 0.1 s, then allows 1.5 s for the turn to finish; J36
    /// shows E raises View.NEXT and Q View.PREV.
    /// </summary>
    static void Turn(KeyCode key)
    {
        Host.Advance(0.2f);
        Play.Hold(key, 0.1f);
        Host.Advance(1.5f);
    }

    // The player stepping on a button lowers its cap and activates its target 0.1 s later; stepping off releases it.
    [Fact]
    public void J15_ButtonPressActivatesTargetsAndReleaseDeactivates()
    {
        // Assigned inside the build callback, which runs during Play.Flat, so the asserts below
        // see the built objects.
        Appear a = null;
        Button b = null;
        Play.Flat(6, () =>
        {
            a = Hidden(new Vector3Int(3, 2, 0));
            // The button sits on the top quad of (1,0,0), the block right of the player's start,
            // so holding D walks onto it.
            b = Layout.Button(Layout.Top(new Vector3Int(1, 0, 0)), a);
        });
        // Recording starts after setup, so only sounds from the walk are captured.
        var se = Play.Record(Events.SEOnceEvent);
        Host.Press(KeyCode.D);
        // Frames are stepped one by one until the press sound appears, so the timing checks below
        // count from the moment of the press.
        while (!se.Contains(SoundType.ButtonPress))
        {
            Host.Frame();
        }
        // Activation lags the press by 0.1 s: at 0.08 s the target is still hidden, at 0.12 s it
        // is shown.
        Host.Advance(0.08f);
        Assert.False(On(a));
        Host.Advance(0.04f);
        Assert.True(On(a));
        Assert.True(b.buttonCap.localPosition.y < -0.05f);
        Host.Advance(0.8f);
        // Releasing D and waiting lets the player come off the button; the cap returns to 0 and
        // the target hides.
        Host.Release(KeyCode.D);
        Host.Advance(0.5f);
        Assert.Contains(SoundType.ButtonRelease, se);
        Assert.False(On(a));
        Assert.Equal(0f, b.buttonCap.localPosition.y, 3);
    }

    // A second presser does not re-press, release waits for all pressers, a non-resettable button disappears and then ignores leaving.
    [Fact]
    public void J15_ButtonPressAndReleaseRules()
    {
        Appear a = null, c = null;
        Button b = null, n = null;
        Play.Flat(6, () =>
        {
            a = Hidden(new Vector3Int(3, 2, 0));
            c = Hidden(new Vector3Int(1, 2, 0));
            // n is on (1,0,0), on the way to b, and non-resettable, so it should stay pressed
            // after the player leaves.
            n = Layout.Button(Layout.Top(new Vector3Int(1, 0, 0)), c);
            n.isResettable = false;
            b = Layout.Button(Layout.Top(new Vector3Int(4, 0, 0)), a);
            // The widened collider lets the box placed at (5,1,0) and the player standing on
            // (4,0,0) both count as pressers; the assert on two triggers depends on it.
            b.GetComponent<BoxCollider>().size = new Vector3(2.4f, 0.2f, 0.8f);
            Layout.Block(new Vector3Int(5, 1, 0), typeof(Carryable));
            // A kinematic Rigidbody on the box's bottom quad gives that collider a body, which
            // Unity needs before a trigger reports contacts between two colliders.
            Q(5, 1, 0, "BOTTOM").gameObject.AddComponent<Rigidbody>().isKinematic = true;
        });
        // a is already shown before any input because the box has been pressing b since setup.
        Assert.True(On(a));
        var se = Play.Record(Events.SEOnceEvent);
        Play.Hold(KeyCode.D, 2f);
        Assert.True(On(c));
        Assert.True(n.myProj.isLockedByAppear);
        // Once pressed, the non-resettable button locks its projectable and hides its cap.
        Assert.False(n.buttonCap.gameObject.activeSelf);
        Assert.Equal(2, b.triggers.Count);
        // The single press sound is n's: b was already held by the box, so the player joining adds
        // a trigger without pressing it again.
        Assert.Single(se, SoundType.ButtonPress);
        // F lifts the box, leaving the player as b's only presser; a stays shown.
        Play.Hold(KeyCode.F, 0.1f);
        Host.Advance(0.3f);
        Assert.Single(b.triggers);
        Assert.True(On(a));
        // Walking left takes the last presser off b, so a hides and one release sounds, while c
        // stays shown because n ignores leaving.
        Play.Hold(KeyCode.A, 1.2f);
        Host.Advance(0.5f);
        Assert.False(On(a));
        Assert.True(On(c));
        Assert.Single(se, SoundType.ButtonRelease);
    }

    // The beam reaches from the emitter to the first block above, or maxLength once it is gone, and kills the player touching it.
    [Fact]
    public void J16_LaserBeamStopsAtBlockerOrMaxLengthAndKillsPlayer()
    {
        LaserEmitter emitter = null;
        GameObject beam = null;
        Crumble crumble = null;
        // With this false a dead player respawns at the spawn point rather than the previous
        // block, which the x < 1 check at the end relies on; the finally restores it since the
        // flag is static.
        Var.RespawnPrevBlock = false;
        try
        {
            Play.Flat(6, () =>
            {
                var holder = Layout.Child(Layout.Child(null, "Lasers").transform, "Holder").transform;
                emitter = Layout.Child(holder, "Emitter", typeof(BoxCollider), typeof(Projectable)).AddComponent<LaserEmitter>();
                emitter.transform.position = new Vector3(3, 0.7f, 0);
                emitter.GetComponent<BoxCollider>().size = Vector3.one * 0.4f;
                // Layer 2 is Unity's built-in Ignore Raycast layer.
                emitter.gameObject.layer = 2;
                beam = Layout.Child(emitter.transform, "Laser", typeof(MeshFilter), typeof(MeshRenderer));
                // The Crumble block above the emitter is the beam's blocker.
                crumble = Layout.Block(new Vector3Int(3, 3, 0), typeof(Crumble)).GetComponent<Crumble>();
            });
            // The beam runs from the emitter at y 0.7 to the blocker's bottom face at 3 - 0.5 =
            // 2.5, so its length is 1.8 and its centre sits at half that, 0.9.
            Assert.Equal(1.8f, beam.transform.localScale.y, 2);
            Assert.Equal(0.9f, beam.transform.localPosition.y, 2);
            // Crumbling the blocker and raising MapChangeEvent makes the emitter recompute; with
            // nothing above, the beam takes maxLength, centred at maxLength / 2.
            crumble.Activate();
            Host.Frame();
            Events.MapChangeEvent.Invoke();
            Host.Frame();
            Assert.Equal(emitter.maxLength, beam.transform.localScale.y, 2);
            Assert.Equal(emitter.maxLength / 2, beam.transform.localPosition.y, 2);
            // Walking right reaches the beam at x 3; the player dies and, with RespawnPrevBlock
            // off, comes back near the spawn at x 0.
            Play.Hold(KeyCode.D, 1.3f);
            Assert.True(PlayerController.Instance.transform.position.x < 1);
        }
        finally
        {
            Var.RespawnPrevBlock = true;
        }
    }

    // A destination meeting a source on screen connects in the view it faces, focuses and activates its target, and resets when turned away.
    [Fact]
    public void J17_CircuitConnectsOnScreenAndActivatesTargets()
    {
        Circuit s = null, d = null;
        Appear a = null;
        List<FocusInfo> focus = null;
        // Static input lock, set here so an earlier test's value cannot hold back the turns below.
        InputManager.leftViewLocked = false;
        Level(View.LEFT, () =>
        {
            a = Hidden(new Vector3Int(3, 2, 0));
            // Source on the FRONT quad of (2,0,0) and destination on the FRONT quad of (3,0,0),
            // with the hidden target a above at (3,2,0).
            s = Layout.Mech<Circuit>(Q(2, 0, 0, "FRONT"), "Src");
            s.mechType = Circuit.MechType.Src;
            d = Layout.Mech<Circuit>(Q(3, 0, 0, "FRONT"), "Dst");
            d.mechType = Circuit.MechType.Dst;
            d.focusType = FocusEnum.Target;
            d.targets.Add(new Target { obj = a });
            // The focus recorder is attached inside the build so it is listening before the level
            // settles.
            focus = Play.Record(Events.FocusEvent);
        });
        Assert.False(d.isConnected);
        var se = Play.Record(Events.SEOnceEvent);
        // One Q turn from the LEFT start view brings the pieces together on screen: the
        // destination connects, plays its sound and focuses once on a.
        Turn(KeyCode.Q);
        Assert.True(d.isConnected);
        Assert.Contains(SoundType.CircuitConnect, se);
        Assert.True(a.transform.position == Assert.Single(focus).pos);
        // Waits out the focus chain (focus time, two waits and one second of margin) before
        // checking that the target was activated.
        Host.Advance(Var.FocusTime + 2 * Var.FocusWaitTime + 1);
        Assert.True(On(a));
        // Turning back with E breaks the connection and hides the target again.
        Turn(KeyCode.E);
        Assert.False(d.isConnected);
        Assert.False(On(a));
    }

    // Lined-up bottom and top pieces combine at once: focus on the piece then the target, PieceCombine sound, target activated.
    [Fact]
    public void J18_PiecesLinedUpCombineAndActivateTargets()
    {
        Piece b = null;
        Appear a = null;
        List<FocusInfo> focus = null;
        List<SoundType> se = null;
        Play.Flat(6, () =>
        {
            a = Hidden(new Vector3Int(5, 2, 0));
            // The top piece sits on the FRONT quad of (3,1,2), two units behind the bottom piece
            // at (3,0,0), so in the start view the two line up on screen.
            Layout.Block(new Vector3Int(3, 1, 2));
            Layout.Mech<Piece>(Q(3, 1, 2, "FRONT"), "Top").mechType = Piece.MechType.Top;
            b = Layout.Mech<Piece>(Q(3, 0, 0, "FRONT"), "Bottom");
            b.targets.Add(new Target { obj = a });
            focus = Play.Record(Events.FocusEvent);
            se = Play.Record(Events.SEOnceEvent);
        });
        // Combining happens during the build: one focus event whose position is the bottom piece
        // and whose next step is the target.
        Assert.True(b.transform.position == Assert.Single(focus).pos);
        Assert.True(a.transform.position == focus[0].next.pos);
        Assert.Single(se, SoundType.PieceCombine);
        // Two focus times plus three waits cover both steps of the chain, plus a second of margin.
        Host.Advance(2 * Var.FocusTime + 3 * Var.FocusWaitTime + 1);
        Assert.True(On(a));

        // with only pieces of its family as targets, a Target focus goes to the piece itself
        Play.Flat(6, () =>
        {
            Layout.Block(new Vector3Int(3, 1, 2));
            var top = Layout.Mech<Piece>(Q(3, 1, 2, "FRONT"), "Top");
            top.mechType = Piece.MechType.Top;
            b = Layout.Mech<Piece>(Q(3, 0, 0, "FRONT"), "Bottom");
            b.focusType = FocusEnum.Target;
            // Here the only target is the top piece of the same family, so the Target focus stays
            // on the bottom piece alone.
            b.targets.Add(new Target { obj = top });
            focus = Play.Record(Events.FocusEvent);
        });
        Assert.True(b.transform.position == Assert.Single(focus).pos);
    }

    // Pieces combine once, only when lined up in a view they face and with the same rotation.
    [Fact]
    public void J18_PiecePlacementRules()
    {
        Mover m = null;
        Piece t = null;
        Appear a = null, c = null;
        InputManager.leftViewLocked = false;
        Play.Flat(6, () =>
        {
            a = Hidden(new Vector3Int(5, 2, 0));
            c = Hidden(new Vector3Int(4, 2, 0));
            // The Mover block at (2,1,0) carries a Top piece; J21 shows activation shifts a Mover
            // one unit along x, which brings it over the Bottom piece at (3,0,0).
            m = Layout.Block(new Vector3Int(2, 1, 0), typeof(Mover)).GetComponent<Mover>();
            Layout.Mech<Piece>(Q(2, 1, 0, "FRONT"), "Top").mechType = Piece.MechType.Top;
            Layout.Mech<Piece>(Q(3, 0, 0, "FRONT"), "Bottom").targets.Add(new Target { obj = a });
            // A second pair in the Incline family whose top is turned 90° about y, so its rotation
            // differs from its bottom's; its target c must stay hidden.
            Layout.Block(new Vector3Int(1, 1, 2));
            t = Layout.Mech<Piece>(Q(1, 1, 2, "FRONT"), "Top");
            t.mechType = Piece.MechType.Top;
            t.transform.localRotation = Quaternion.Euler(0, 90, 0);
            foreach (var p in new[] { t, Layout.Mech<Piece>(Q(1, 0, 0, "FRONT"), "Bottom") })
            {
                p.pieceFamily = PieceFamily.Incline;
                p.targets.Add(new Target { obj = c });
            }
        });
        var se = Play.Record(Events.SEOnceEvent);
        // The pieces are lined up by the move only after the view has been turned away, and no
        // combine sound follows.
        Turn(KeyCode.E);
        m.Activate();
        Host.Advance(1);
        Assert.DoesNotContain(SoundType.PieceCombine, se);
        // After turning back and forth, exactly one combine sound shows the default pair combined
        // once, while the rotated Incline pair never did.
        Turn(KeyCode.Q);
        Turn(KeyCode.E);
        Turn(KeyCode.Q);
        Host.Advance(4);
        Assert.Single(se, SoundType.PieceCombine);
        Assert.True(On(a));
        Assert.False(On(c));
    }

    // M switches the magnet on, pulling the aligned metal onto its block, and off, dropping it onto the block; fallen too low, it respawns.
    [Fact]
    public void J19_MagnetTogglesAttachingAndDroppingMetal()
    {
        Magnet m = null;
        Metal metal = null;
        Play.Flat(6, () =>
        {
            m = Layout.Mech<Magnet>(Layout.Top(new Vector3Int(4, 0, 0)), "Magnet");
            // Two parents up from the magnet is the block under the top quad; its collider is made
            // solid here.
            m.transform.parent.parent.GetComponent<BoxCollider>().isTrigger = false;
            var go = Layout.Child(Layout.Root, "Metal", typeof(BoxCollider), typeof(Projectable));
            // The metal starts at (4,3,0), straight above the magnet on (4,0,0).
            go.transform.position = new Vector3(4, 3, 0);
            metal = go.AddComponent<Metal>();
        });
        var map = Play.Count(Events.MapChangeEvent);
        // A short M press switches the magnet on: one map change, and the metal is reparented
        // under the magnet's parentProj.
        Play.Hold(KeyCode.M, 0.05f);
        Assert.True(m.isActive);
        Assert.Equal(1, map());
        Assert.Equal(m.parentProj.transform, metal.transform.parent);
        Host.Advance(0.6f);
        // After 0.6 s the metal has been pulled down to (4,1,0), resting on the magnet's block.
        Assert.Equal(new Vector3(4, 1, 0), metal.transform.position);
        // The second press switches it off: the metal returns to Layout.Root with a kinematic
        // Rigidbody and a second map change.
        Play.Hold(KeyCode.M, 0.05f);
        Assert.False(m.isActive);
        Assert.Equal(Layout.Root, metal.transform.parent);
        Assert.True(metal.rigidbody.isKinematic);
        Assert.Equal(2, map());
        // Moved far below the level, the metal is put back at its start (4,3,0) in the next frame,
        // raising a third map change.
        metal.transform.position = Vector3.down * 5;
        Host.Frame();
        Assert.Equal(new Vector3(4, 3, 0), metal.transform.position);
        Assert.Equal(3, map());
    }

    // A block between the magnet and the metal stops the pull; a metal in line on a screen diagonal is pulled.
    [Fact]
    public void J19_MagnetObstacleAndDiagonalRules()
    {
        Magnet m = null;
        Metal metal = null;
        // Rebuilds the whole level each call, with the magnet on the given quad turned about z and
        // an optional block at (4,2,0).
        void Magnet(Vector3Int block, string quad, float turn, Vector3 metalPos, bool blocked)
        {
            Play.Flat(6, () =>
            {
                m = Layout.Mech<Magnet>(Q(block.x, block.y, block.z, quad), "Magnet");
                m.transform.localRotation = Quaternion.Euler(0, 0, turn);
                if (blocked)
                {
                    Layout.Block(new Vector3Int(4, 2, 0));
                }
                var go = Layout.Child(Layout.Root, "Metal", typeof(BoxCollider), typeof(Projectable));
                go.transform.position = metalPos;
                metal = go.AddComponent<Metal>();
            });
        }
        // The block at (4,2,0) lies between the magnet on (4,0,0) and the metal at (4,3,0): the
        // magnet switches on but the metal stays under Root.
        Magnet(new Vector3Int(4, 0, 0), "TOP", 0, new Vector3(4, 3, 0), true);
        Play.Hold(KeyCode.M, 0.05f);
        Assert.True(m.isActive);
        Assert.Equal(Layout.Root, metal.transform.parent);

        // From (5,0,0) the metal at (7,2,0) is offset (2,2), a 45° diagonal matching the magnet's
        // turn, and it is pulled.
        Magnet(new Vector3Int(5, 0, 0), "RIGHT", 45, new Vector3(7, 2, 0), false);
        Play.Hold(KeyCode.M, 0.05f);
        Assert.Equal(m.parentProj.transform, metal.transform.parent);
    }

    // Appear targets start hidden (or shown when isDisappear), switch collider, projection and sounds, and stay locked until the effect ends.
    [Fact]
    public void J20_AppearShowsAndHidesItsObject()
    {
        Appear a = null, d = null;
        Play.Flat(6, () =>
        {
            a = Hidden(new Vector3Int(3, 2, 0));
            d = Hidden(new Vector3Int(4, 2, 0));
            d.isDisappear = true;
        });
        var pa = a.GetComponent<Projectable>();
        Assert.False(On(a));
        // While hidden the block's TOP quad is inactive and its projectable is locked.
        Assert.False(a.transform.Find("TOP").gameObject.activeSelf);
        Assert.True(pa.isLockedByAppear);
        // With isDisappear the block starts shown and Activate hides it.
        Assert.True(On(d));
        var map = Play.Count(Events.MapChangeEvent);
        var se = Play.Record(Events.SEOnceEvent);
        a.Activate();
        d.Activate();
        Assert.True(On(a));
        Assert.False(On(d));
        // One map change for each of the two activations, and the sounds come in call order.
        Assert.Equal(2, map());
        Assert.Equal(new[] { SoundType.Appear, SoundType.Disappear }, se);
        // The lock stays on while the effect runs; 10.5 s later it is released and the TOP quad is
        // active again.
        Assert.True(pa.isLockedByAppear);
        Host.Advance(10.5f);
        Assert.False(pa.isLockedByAppear);
        Assert.True(a.transform.Find("TOP").gameObject.activeSelf);
        // Deactivate reverses both: a hides and locks again, d shows.
        a.Deactivate();
        d.Deactivate();
        Assert.False(On(a));
        Assert.True(pa.isLockedByAppear);
        Assert.True(On(d));
    }

    // Mover, Rotator and Crumble move, turn and remove their blocks as targets, and put them back.
    [Fact]
    public void J21_MoverRotatorCrumbleSwitchTheirBlocks()
    {
        Mover m = null;
        Rotator r = null;
        Crumble c = null;
        Play.Flat(6, () =>
        {
            m = Layout.Block(new Vector3Int(1, 2, 0), typeof(Mover)).GetComponent<Mover>();
            r = Layout.Block(new Vector3Int(4, 2, 0), typeof(Rotator)).GetComponent<Rotator>();
            c = Layout.Block(new Vector3Int(3, 3, 0), typeof(Crumble)).GetComponent<Crumble>();
        });
        var moved = Play.Count(Events.BlockMoveEvent);
        var map = Play.Count(Events.MapChangeEvent);
        // The three components are driven through the ITarget interface alone.
        foreach (ITarget t in new ITarget[] { m, r, c })
        {
            t.Activate();
        }
        // Crumble hides its block at once, while Mover and Rotator animate over the 0.6 s advance.
        Assert.False(On(c));
        Assert.False(c.transform.Find("TOP").gameObject.activeSelf);
        Host.Advance(0.6f);
        // Mover shifts its block one unit along x, from (1,2,0) to (2,2,0); Rotator turns its
        // block 90° about y.
        Assert.Equal(new Vector3(2, 2, 0), m.transform.position);
        Assert.Equal(90f, r.transform.eulerAngles.y, 1);
        // After the turn each quad's myDir must equal the direction its up vector now points.
        Assert.All(r.GetComponent<Block>().quadList, q => Assert.Equal(Quad.GetQuadByUp(q.transform.up), q.myDir));
        // Only the Mover raises BlockMoveEvent; each of the three targets raises one map change.
        Assert.Equal(1, moved());
        Assert.Equal(3, map());
        foreach (ITarget t in new ITarget[] { m, r, c })
        {
            t.Deactivate();
        }
        // Crumble restores its block at once on Deactivate, and the other two return over 0.6 s.
        Assert.True(On(c));
        Host.Advance(0.6f);
        Assert.Equal(new Vector3(1, 2, 0), m.transform.position);
        Assert.Equal(0f, r.transform.eulerAngles.y, 1);
        Assert.Equal(QuadDir.FRONT, r.GetComponent<Block>().quadList.Single(q => q.name == "FRONT").myDir);
        Assert.Equal(2, moved());

        // turned back before the turn ends, the quads keep the block's directions
        r.Activate();
        // Deactivating after 0.1 s interrupts the turn; the quads' directions must still match
        // their final up vectors.
        Host.Advance(0.1f);
        r.Deactivate();
        Host.Advance(0.6f);
        Assert.All(r.GetComponent<Block>().quadList, q => Assert.Equal(Quad.GetQuadByUp(q.transform.up), q.myDir));
    }

    // Target switches its object through ITarget and by method name, ignores a missing object or method (by either), and lists the target types.
    [Fact]
    public void J22_TargetSwitchesThroughITargetAndByName()
    {
        Crumble c = null;
        Play.Flat(6, () => c = Layout.Block(new Vector3Int(3, 3, 0), typeof(Crumble)).GetComponent<Crumble>());
        // Target wraps the Crumble and switches it through the interface or by method name.
        var t = new Target { obj = c };
        t.Activate();
        Assert.False(On(c));
        t.CallMethod("Deactivate");
        Assert.True(On(c));
        // An unknown method name or an empty Target must not throw; the test fails on any
        // exception.
        t.CallMethod("NoSuchMethod");
        new Target().Activate();
        new Target().CallMethod("Activate");
        // The list of target type names, in this order.
        Assert.Equal(new[] { "Appear", "Mover", "Rotator", "Crumble", "Magnet" }, Target.TargetTypeNameList);
    }
}
