// Player jobs: move, jump, death, carry, camera focus and its triggers, animation, input panel and input.
using System.Collections.Generic;
using System.Reflection;
using OrthoIso;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Tests for the player: movement and view axes, jumping and landing, death and respawn, carrying,
/// camera focus, animation, the input panel and key handling.
/// </summary>
public class PlayerTests
{
    static PlayerController P => PlayerController.Instance;
    static Animator Anim => P.animController.animator;
    static Transform Find(string path) => GameObject.Find(path).transform;

    /// <summary>
    /// Compares vectors by distance within tol and shows both values when the check fails.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tol = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tol, expected + " vs " + actual);
    }

    /// <summary>
    /// Writes a private instance field by name through reflection; a wrong name leaves GetField
    /// returning null, and SetValue then throws.
    /// </summary>
    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    }

    /// <summary>
    /// Holds right until the player is in the air, bounded at 400 frames so a player that never
    /// falls cannot hang the test.
    /// </summary>
    static void WalkOff()
    {
        Host.Press(KeyCode.D);
        for (int i = 0; i < 400 && !P.isInAir; i++) Host.Frame();
        Host.Release(KeyCode.D);
    }

    [Fact] // Holding right walks along x facing it at the clamped speed (Walk, FrogMove loop); releasing damps to a stop.
    public void J6_MoveWalksClampedAndDamps()
    {
        Play.Flat();
        var loops = new List<bool>();
        // Keeps only the FrogMove loop switches, so the last entry tells whether the walking sound
        // is currently on.
        Events.SELoopEvent.AddListener((s, on) => { if (s == SoundType.FrogMove) loops.Add(on); });
        Host.Press(KeyCode.D);
        Host.Advance(0.5f);
        Assert.True(P.transform.position.x > 0.4f);
        Assert.Equal(0, P.transform.position.z, 3);
        Near(Vector3.right, P.transform.forward);
        // Horizontal speed is checked between maxMoveSpeed and maxMoveSpeed + moveForceFactor.
        Assert.InRange(P.rigidbody.velocity.x, P.maxMoveSpeed, P.maxMoveSpeed + P.moveForceFactor);
        Assert.True(Anim.GetBool("Walk"));
        Assert.True(loops[^1]);
        Host.Release(KeyCode.D);
        Host.Advance(0.3f);
        // 0.3 s after release the velocity is damped to zero and the Walk flag and loop sound are
        // off.
        Assert.Equal(0, P.rigidbody.velocity.x, 3);
        Assert.False(Anim.GetBool("Walk"));
        Assert.False(loops[^1]);
    }

    [Fact] // Move input takes the view's axes: FRONT x, LEFT -z, ISO turned -45°; below Var.MoveDead it is ignored.
    public void J6_MoveAxesPerViewAndDeadZone()
    {
        Play.Flat();
        var cam = CameraController.Instance;
        // Keys are locked so only the events invoked by hand below move the player.
        InputManager.moveLocked = true;
        try
        {
            Vector3 Dir(View view, Vector2 input)
            {
                // Each probe first sends zero input in ISO and zeroes the velocity, so no previous
                // input leaks into the measurement.
                cam.currView = View.ISO;
                Events.MoveInputEvent.Invoke(Vector2.zero);
                cam.currView = view;
                P.rigidbody.velocity = Vector3.zero;
                Events.MoveInputEvent.Invoke(input);
                Host.Advance(0.05f);
                var v = P.rigidbody.velocity;
                // Vertical velocity is dropped so gravity doesn't skew the direction.
                v.y = 0;
                return v;
            }
            Near(Vector3.right, Dir(View.FRONT, Vector2.right).normalized);
            // In LEFT a right input moves along -z; in ISO an up input moves along (1,0,1), the
            // axes turned -45°.
            Near(Vector3.back, Dir(View.LEFT, Vector2.right).normalized);
            Near(new Vector3(1, 0, 1).normalized, Dir(View.ISO, Vector2.up).normalized);
            // Half the dead zone yields no velocity at all.
            Near(Vector3.zero, Dir(View.FRONT, new Vector2(Var.MoveDead / 2, 0)), 1e-3f);
        }
        finally
        {
            InputManager.moveLocked = false;
        }
    }

    [Fact] // Space jumps from jumpHeight/jumpTimeToApex (Jump, FrogJump); landing sets currBlock, PlayerOnLand, FrogLand; walking off falls.
    public void J7_JumpLandAndFallOffTheEdge()
    {
        Play.Flat(2);
        var se = Play.Record(Events.SEOnceEvent);
        var lands = Play.Count(Events.PlayerOnLand);
        Play.Hold(KeyCode.Space, 0.05f);
        Assert.True(P.isInAir);
        Assert.Null(P.currBlock);
        // The upper bound 2 * jumpHeight / jumpTimeToApex is the initial speed that reaches
        // jumpHeight in jumpTimeToApex under constant deceleration.
        Assert.InRange(P.rigidbody.velocity.y, 5.5f, 2 * P.jumpHeight / P.jumpTimeToApex);
        Assert.True(Anim.GetBool("Jump"));
        Assert.Contains(SoundType.FrogJump, se);
        Host.Advance(1.3f);
        Assert.False(P.isInAir);
        Assert.Equal("Block (0, 0, 0)", P.currBlock.name);
        Assert.Equal(1, lands());
        Assert.Contains(SoundType.FrogLand, se);
        WalkOff();
        Host.Advance(0.1f);
        Assert.True(P.isInAir);
        Assert.Null(P.currBlock);
        Assert.True(Anim.GetBool("Fall"));

        // A jump while pushing against a one-block step slides up its wall and lands on its top.
        Play.Start(() =>
        {
            Layout.Level(new Vector3Int(0, 1, 0), new Vector3Int(8, 1, 0));
            // The floor runs from x -1 to 3, and a one-block step covers (2,1,0) to (3,1,0).
            Layout.Path(new Vector3Int(-1, 0, 0), new Vector3Int(3, 0, 0));
            Layout.Path(new Vector3Int(2, 1, 0), new Vector3Int(3, 1, 0));
        });
        Play.Settle();
        Host.Press(KeyCode.D);
        Host.Advance(0.5f);
        // Pushing right for 0.5 s leaves the player against the step's wall, between x 1.1 and
        // 1.3.
        Assert.InRange(P.transform.position.x, 1.1f, 1.3f);
        Play.Hold(KeyCode.Space, 0.1f);
        // Keeps pushing for up to 60 frames after the jump until the player is over the step at x
        // 1.6.
        for (int i = 0; i < 60 && P.transform.position.x < 1.6f; i++) Host.Frame();
        Host.Release(KeyCode.D);
        Host.Advance(1f);
        Assert.Equal(1.75f, P.transform.position.y, 2);
        Assert.Contains(Layout.Top(new Vector3Int(2, 1, 0)).GetComponent<Quad>(), P.topSet);

        // Walking off a pillar into a one-block gap, pressed against the far wall, slides down it to the gap's floor.
        Play.Start(() =>
        {
            Layout.Level(new Vector3Int(0, 4, 0), new Vector3Int(8, 1, 0));
            // A pillar at x 0, a one-block gap with its floor at (1,-1,0), then a tall wall at x
            // 2.
            Layout.Path(new Vector3Int(0, -1, 0), new Vector3Int(0, 3, 0));
            Layout.Path(new Vector3Int(1, -1, 0), new Vector3Int(1, -1, 0));
            Layout.Path(new Vector3Int(2, -1, 0), new Vector3Int(2, 5, 0));
        });
        Play.Settle();
        Play.Hold(KeyCode.D, 2f);
        Assert.Equal("Block (1, -1, 0)", P.currBlock?.name);
    }

    [Fact] // Below deathY-1 the player respawns on the previous block's top (Var.RespawnPrevBlock) or at the spawn point, dither 0 back to 1.
    public void J8_DeathRespawnsOnPrevBlockOrSpawn()
    {
        bool saved = Var.RespawnPrevBlock;
        try
        {
            foreach (var prev in new[] { true, false })
            {
                Var.RespawnPrevBlock = prev;
                Play.Flat(3);
                // The flat level puts deathY at -2.
                Assert.Equal(-2, P.deathY);
                WalkOff();
                // A rise of more than 2 between two frames marks the respawn teleport; the dither
                // is read at that moment, and 200 frames bound the search.
                float y = P.transform.position.y, dither = 1;
                for (int i = 0; i < 200 && dither == 1; i++)
                {
                    Host.Frame();
                    if (P.transform.position.y > y + 2) dither = Shader.GetGlobalFloat("_PlayerDitherPercent");
                    y = P.transform.position.y;
                }
                Assert.True(dither < 0.1f);
                Host.Advance(1.5f);
                // With RespawnPrevBlock the player returns on (2,0,0), the last block of the
                // three-block path, otherwise on the spawn block (0,0,0).
                Assert.Equal(prev ? "Block (2, 0, 0)" : "Block (0, 0, 0)", P.currBlock?.name);
                Assert.True(P.meshGO.activeSelf);
                Assert.Equal(1f, Shader.GetGlobalFloat("_PlayerDitherPercent"));

                // Dropped onto a lower pad, landing across two of its blocks, and walked off its far end: falls, dies, respawns on the pad's last block.
                Play.Start(() =>
                {
                    Layout.Level(new Vector3Int(-1, 1, 1), new Vector3Int(9, 1, 1));
                    Layout.Path(new Vector3Int(-1, 0, 1), new Vector3Int(1, 0, 1));
                    // The upper path from x -1 to 1 drops onto a three-block pad at y -2.
                    Layout.Path(new Vector3Int(2, -2, 1), new Vector3Int(4, -2, 1));
                });
                Play.Settle();
                Assert.Equal(-2, P.deathY);
                var blocks = new List<string>();
                Host.Press(KeyCode.D);
                // Records the current block every frame while walking right, until the player is
                // past x 4.8 or 400 frames have run.
                for (int i = 0; i < 400 && P.transform.position.x < 4.8f; i++, Host.Frame()) blocks.Add(P.currBlock?.name);
                Host.Release(KeyCode.D);
                Assert.Contains("Block (2, -2, 1)", blocks);
                Assert.True(P.isInAir);
                Host.Advance(3f);
                // Respawn is on the pad's last block (4,-2,1) with RespawnPrevBlock, otherwise on
                // the spawn block (-1,0,1).
                Assert.Equal(prev ? "Block (4, -2, 1)" : "Block (-1, 0, 1)", P.currBlock?.name);
            }
        }
        finally
        {
            Var.RespawnPrevBlock = saved;
        }
    }

    [Fact] // Touching a Carryable: ReadyToCarry, action button shown; F lifts it to the blockHolder (Carry); F on another block puts it there; a jump → None.
    public void J9_CarryLiftAndPutDown()
    {
        // The Carryable block stands on the path at (2,1,0), in the player's way.
        Play.Flat(5, () => Layout.Block(new Vector3Int(2, 1, 0), typeof(Carryable)));
        var box = Find("/Root/Block (2, 1, 0)").GetComponent<Carryable>();
        var button = Find("UIRoot/HUD/InputPanel").GetComponent<InputPanel>().actionButton.gameObject;
        var states = Play.Record(Events.CarryChangeEvent);
        var maps = Play.Count(Events.MapChangeEvent);
        // Walking into the box makes carrying possible and shows the action button.
        Play.Hold(KeyCode.D, 1.5f);
        Assert.Equal(CarryState.ReadyToCarry, states[^1]);
        Assert.True(button.activeSelf);
        Host.Tap(KeyCode.F);
        Host.Advance(0.5f);
        Assert.Equal(CarryState.Carrying, states[^1]);
        Assert.Same(P.blockHolder, box.transform.parent);
        Near(Vector3.zero, box.transform.localPosition, 1e-3f);
        Assert.True(Anim.GetBool("Carry"));
        // Carrying, the player walks on to (3,0,0); F then puts the box on the cell above it,
        // (3,1,0), and raises a map change.
        Play.Hold(KeyCode.D, 0.7f);
        Assert.Equal("Block (3, 0, 0)", P.currBlock.name);
        int before = maps();
        Host.Tap(KeyCode.F);
        Host.Advance(0.5f);
        Assert.False(box.isCarried);
        Near(new Vector3(3, 1, 0), box.transform.position, 1e-3f);
        Assert.True(maps() > before);
        // After putting it down the player is still next to the box, so the state returns to
        // ReadyToCarry; a jump sets it to None.
        Assert.Equal(CarryState.ReadyToCarry, states[^1]);
        Play.Hold(KeyCode.Space, 0.1f);
        Assert.Equal(CarryState.None, states[^1]);
    }

    [Fact] // TryPutDown refuses a block not carried, and a carried one where the cell above the target holds a block (it stays held).
    public void J9_PutDownRefusedOnOccupiedCell()
    {
        Play.Flat(5, () =>
        {
            Layout.Block(new Vector3Int(2, 1, 0), typeof(Carryable));
            // The block at (4,1,0) fills the cell above (4,0,0), where the put-down is attempted.
            Layout.Block(new Vector3Int(4, 1, 0));
        });
        var box = Find("/Root/Block (2, 1, 0)").GetComponent<Carryable>();
        // The box is not carried yet, so TryPutDown refuses.
        Assert.False(box.TryPutDown(Find("/Root/Block (0, 0, 0)")));
        Play.Hold(KeyCode.D, 1.5f);
        Host.Tap(KeyCode.F);
        Host.Advance(0.5f);
        // Refused on the occupied cell, the box stays carried in the blockHolder.
        Assert.False(box.TryPutDown(Find("/Root/Block (4, 0, 0)")));
        Assert.True(box.isCarried);
        Assert.Same(P.blockHolder, box.transform.parent);
    }

    [Fact] // A FocusEvent chain freezes input, eases the camera to each point running its onComplete, then returns and unfreezes.
    public void J13_CameraFocusChain()
    {
        Play.Flat();
        var cam = CameraController.Instance;
        var start = cam.transform.position;
        float size = cam.camera.orthographicSize;
        var done = new List<int>();
        // back is the camera's offset from its focus point, disToCenter along -z.
        Vector3 a = new Vector3(3, 2, 0), b = new Vector3(5, 0, 1), back = Vector3.back * CameraController.disToCenter;
        // A two-step chain: focus a, run its callback, then focus b and run its callback.
        Events.FocusEvent.Invoke(new FocusInfo(a, () => done.Add(1), new FocusInfo(b, () => done.Add(2))));
        Host.Advance(1.1f);
        Assert.True(InputManager.moveLocked);
        Assert.Equal(new[] { 1 }, done);
        Near(a + back, cam.transform.position);
        // While focusing, input is locked and the view zooms to FocusScale times the starting
        // size.
        Assert.Equal(Var.FocusScale * size, cam.camera.orthographicSize, 3);
        Host.Advance(1.5f);
        Assert.Equal(new[] { 1, 2 }, done);
        Near(b + back, cam.transform.position);
        // Once the chain has ended the camera is back at its start, with size and input restored.
        Host.Advance(2.2f);
        Assert.False(cam.isCameraFocusing);
        Assert.False(InputManager.moveLocked);
        Assert.Equal(size, cam.camera.orthographicSize, 3);
        Near(start, cam.transform.position);
    }

    [Fact] // Walking into a CameraFocusTriggerCollider sets the camera's follow centre and offset from its CameraFocusTrigger.
    public void J14_FocusTriggerSetsCameraCentre()
    {
        Play.Flat(5, () =>
        {
            // Builds the trigger by hand; its private focus, area and parent references are set
            // through reflection.
            var trigger = new GameObject("FocusTrigger").AddComponent<CameraFocusTrigger>();
            trigger.cameraFocusOffset = Vector3.up;
            var focus = Layout.Child(trigger.transform, "Focus");
            focus.transform.position = new Vector3(4, 3, 0);
            var area = Layout.Child(trigger.transform, "Area", typeof(BoxCollider));
            area.transform.position = new Vector3(3, 1, 0);
            area.GetComponent<BoxCollider>().isTrigger = true;
            Set(trigger, "m_cameraFocusPosition", focus);
            Set(trigger, "m_triggerAreaPosition", area);
            Set(area.AddComponent<CameraFocusTriggerCollider>(), "m_parentTrigger", trigger);
        });
        var cam = CameraController.Instance;
        // The focus point (4,3,0) plus the trigger's offset Vector3.up, at the camera's depth
        // -disToCenter.
        var target = new Vector3(4, 4, -CameraController.disToCenter);
        // Before entering the area the camera follows its default centre.
        Near(new Vector3(0, 2, -CameraController.disToCenter), cam.GetCameraWorldPos());
        Play.Hold(KeyCode.D, 2.5f);
        Near(target, cam.GetCameraWorldPos());
        Host.Advance(2f);
        // The camera's own transform lags behind its target, so it is checked 2 s later with a 0.6
        // tolerance.
        Near(target, cam.transform.position, 0.6f);
    }

    [Fact] // AnimController sets its speed factors from jumpTimeToApex and carryTime, and Walk/Jump/Fall and the Carry trigger per state.
    public void J29_AnimControllerStatesAndFactors()
    {
        Play.Flat();
        var ac = P.animController;
        var a = ac.animator;
        // Each speed factor is the inverse of the matching duration, e.g. a 0.5 s jumpTimeToApex
        // would give JumpFactor 2.
        Assert.Equal(1 / P.jumpTimeToApex, a.GetFloat("JumpFactor"), 4);
        Assert.Equal(1 / P.jumpTimeToApex, a.GetFloat("FallFactor"), 4);
        Assert.Equal(1 / Carryable.carryTime, a.GetFloat("CarryFactor"), 4);
        bool[] Bools(AnimState s)
        {
            ac.SetAnimState(s);
            return new[] { a.GetBool("Walk"), a.GetBool("Jump"), a.GetBool("Fall") };
        }
        // Per state: Walk sets Walk only, Fall sets all three, Jump sets Walk and Jump, and Idle
        // clears all three.
        Assert.Equal(new[] { true, false, false }, Bools(AnimState.Walk));
        Assert.Equal(new[] { true, true, true }, Bools(AnimState.Fall));
        Assert.Equal(new[] { true, true, false }, Bools(AnimState.Jump));
        Assert.Equal(new[] { false, false, false }, Bools(AnimState.Idle));
        // Carry is read back as a bool once the Carry state is set.
        ac.SetAnimState(AnimState.Carry);
        Assert.True(a.GetBool("Carry"));
    }

    [Fact] // The panel's buttons set InputManager's mobile flags (a jump press jumps); the carry button shows while carrying is possible or in a journal.
    public void J34_InputPanelButtons()
    {
        Play.Flat();
        var panel = Find("UIRoot/HUD/InputPanel").GetComponent<InputPanel>();
        var input = InputManager.Instance;
        var carry = panel.actionButton.gameObject;
        // A pointer event with no EventSystem is enough to drive the buttons' pointer handlers.
        var ev = new PointerEventData(null);
        Assert.False(carry.activeSelf);
        panel.jumpButton.OnPointerDown(ev);
        Assert.True(input.mobileInputJump);
        Host.Advance(0.1f);
        Assert.True(P.isInAir);
        panel.jumpButton.OnPointerUp(ev);
        Assert.False(input.mobileInputJump);
        Events.CarryChangeEvent.Invoke(CarryState.ReadyToCarry);
        Assert.True(carry.activeSelf);
        // Inside a journal the action button stays visible even when carrying becomes impossible;
        // leaving the journal hides it.
        Events.InJournalEvent.Invoke(true);
        Events.CarryChangeEvent.Invoke(CarryState.None);
        Assert.True(carry.activeSelf);
        Events.InJournalEvent.Invoke(false);
        Assert.False(carry.activeSelf);
        panel.actionButton.OnPointerDown(ev);
        Assert.True(input.mobileInputAction);
        panel.actionButton.OnPointerUp(ev);
        Assert.False(input.mobileInputAction);
    }

    [Fact] // Keys become move, jump, view, action, pause and UI events; the locks hold back move, jump and view; a held mobile action fires once.
    public void J36_InputManagerKeysAndLocks()
    {
        Play.Flat();
        var moves = Play.Record(Events.MoveInputEvent);
        var jumps = Play.Record(Events.JumpInputEvent);
        var views = Play.Record(Events.ViewInputEvent);
        var ui = Play.Record(Events.UIMoveInputEvent);
        var counted = new[] { Events.ActionInputEvent, Events.PauseInputEvent, Events.UIConfirmEvent, Events.UICancelEvent, Events.UILeftEvent, Events.UIRightEvent };
        var counters = System.Array.ConvertAll(counted, Play.Count);
        int[] N() => System.Array.ConvertAll(counters, f => f());
        // Several keys are pressed in the same frame to check that each becomes its own event.
        foreach (var k in new[] { KeyCode.A, KeyCode.W, KeyCode.Space, KeyCode.E, KeyCode.F, KeyCode.Return, KeyCode.Backspace }) Host.Press(k);
        Host.Frame();
        // A and W together give a (-1,1) move, and the same vector goes to UI movement.
        Assert.Equal(new Vector2(-1, 1), moves[^1]);
        Assert.Equal(new Vector2(-1, 1), ui[^1]);
        Assert.Equal(new[] { true }, jumps);
        Assert.Equal(new[] { View.NEXT }, views);
        // Counter order is action, pause, confirm, cancel, left, right: F, Return, Backspace and E
        // count once each, with E also counting as UI right.
        Assert.Equal(new[] { 1, 0, 1, 1, 0, 1 }, N());
        foreach (var k in new[] { KeyCode.A, KeyCode.W, KeyCode.Space, KeyCode.E, KeyCode.F, KeyCode.Return, KeyCode.Backspace }) Host.Release(k);
        Host.Tap(KeyCode.Q);
        Host.Advance(0.1f);
        // Releasing Space sends a false jump, and Q counts as UI left as well as View.PREV.
        Assert.Equal(new[] { true, false }, jumps);
        Assert.Equal(View.PREV, views[^1]);
        Assert.Equal(1, N()[4]);
        InputManager.moveLocked = InputManager.jumpLocked = InputManager.viewChangeLocked = true;
        try
        {
            moves.Clear();
            views.Clear();
            // With the locks set, D, Space and E raise no move, jump or view events, but UI
            // movement and UI right still arrive.
            foreach (var k in new[] { KeyCode.D, KeyCode.Space, KeyCode.E }) Host.Tap(k);
            Host.Advance(0.1f);
            Assert.Empty(moves);
            Assert.Equal(new[] { true, false }, jumps);
            Assert.Empty(views);
            Assert.Equal(new Vector2(1, 0), ui[^1]);
            Assert.Equal(2, N()[5]);
        }
        finally
        {
            InputManager.moveLocked = InputManager.jumpLocked = InputManager.viewChangeLocked = false;
        }
        // Holding the mobile action flag for 0.1 s raises the action event once, and the input
        // type becomes Touch.
        InputManager.Instance.mobileInputAction = true;
        Host.Advance(0.1f);
        InputManager.Instance.mobileInputAction = false;
        Assert.Equal(2, N()[0]);
        Assert.Equal(InputType.Touch, VirtualInput.CurrentInputType);
        // The first Escape pauses and locks movement; the second unpauses, bringing the pause
        // count to 2 and releasing the lock.
        Host.Tap(KeyCode.Escape);
        Host.Advance(0.1f);
        Assert.True(InputManager.moveLocked);
        Host.Tap(KeyCode.Escape);
        Host.Advance(0.1f);
        Assert.Equal(2, N()[1]);
        Assert.False(InputManager.moveLocked);
    }
}
