/*
 * Xunit tests that drive a live game scene through Host (simulated key taps and elapsed time) and
 * Play (scene setup and event recording), then read back camera view, HUD text, projected block
 * quads and player state. Small helpers find a block by its grid coordinates, read its top quad,
 * compare vectors within a radius, and turn the view while waiting out the rotation. Level builds
 * a start, a finish and a set of blocks, then lets projection settle before any assertion.
 * InputManager's view locks are static and outlive a test, so tests set them before relying on
 * them.
 */
using System.Globalization;
using OrthoIso;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProjectionTests
{
    /// <summary>
    /// Blocks are looked up by the name "/Root/Block " plus Vector3Int's string form, so a missing
    /// block leaves Find returning null and GetComponent then throws.
    /// </summary>
    static Projectable P(int x, int y, int z) => GameObject.Find("/Root/Block " + new Vector3Int(x, y, z)).GetComponent<Projectable>();

    /// <summary>
    /// Projection results are checked through the top quad, which these expectations place 0.5
    /// above the block's centre, e.g. block (1,0,2) drawn at height 0.5.
    /// </summary>
    static Vector3 Top(Projectable p) => p.myBlock.GetQuad(QuadDir.TOP).transform.position;

    /// <summary>
    /// The tolerance is a radius on the difference vector, not a per-axis bound.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");

    static CameraController Cam => CameraController.Instance;

    /// <summary>
    /// Waits rotateTime plus 0.2 s so the tween has ended; if the turn was ignored the view comes
    /// back unchanged.
    /// </summary>
    static View Turn(KeyCode key)
    {
        Host.Tap(key);
        Host.Advance(Cam.rotateTime + 0.2f);
        return Cam.currView;
    }

    /// <summary>
    /// Levels built without an explicit finish put it at (9,1,9).
    /// </summary>
    static void Level(View view, params (int x, int y, int z)[] blocks) => Level(view, new Vector3Int(9, 1, 9), blocks);

    static void Level(View view, Vector3Int finish, params (int x, int y, int z)[] blocks)
    {
        Play.Start(() =>
        {
            Layout.Level(new Vector3Int(0, 1, 0), finish, view);
            foreach (var b in blocks)
            {
                Layout.Block(new Vector3Int(b.x, b.y, b.z));
            }
        });
        // Settling and then 0.3 s more lets projection finish before the test reads positions.
        Play.Settle();
        Host.Advance(0.3f);
    }

    // Turning with NEXT rotates the camera between tweening events while the HUD shows the change.
    [Fact]
    public void J10_ViewChangeRotatesCameraAndUpdatesHud()
    {
        InputManager.leftViewLocked = InputManager.isoViewLocked = false;
        Play.Flat();
        Host.Advance(0.3f);
        var text = GameObject.Find("/UIRoot/HUD/ViewText").GetComponent<Text>();
        // Record collects each event argument in order, so one full turn should add a true
        // followed by a false.
        var tweening = Play.Record(Events.ViewTweeningEvent);
        Assert.Equal("FRONT View", text.text);
        Host.Tap(KeyCode.E);
        // After only 0.1 s the rotation is still running, which is when the HUD shows the changing
        // text.
        Host.Advance(0.1f);
        Assert.True(Cam.isCameraRotating);
        Assert.Equal("Changing View...", text.text);
        Host.Advance(Cam.rotateTime);
        Assert.Equal(new[] { true, false }, tweening);
        Assert.Equal(View.LEFT, Cam.currView);
        // LEFT corresponds to a 90° yaw, compared by angle so tiny float drift still passes.
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), Cam.transform.rotation) < 0.1f);
        Assert.Equal("LEFT View", text.text);
    }

    // NEXT/PREV skip locked views; turning is ignored in the air; asking for the current view only shakes.
    [Fact]
    public void J10_ViewCyclingFollowsLocksAndIgnoresAirAndSameView()
    {
        // The finally block resets the static locks so later tests do not start with views locked.
        try
        {
            InputManager.leftViewLocked = InputManager.isoViewLocked = true;
            Play.Flat();
            Host.Advance(0.3f);
            var tweening = Play.Record(Events.ViewTweeningEvent);
            Assert.Equal(View.FRONT, Turn(KeyCode.E));
            Assert.Equal(View.FRONT, Turn(KeyCode.Q));
            Assert.Empty(tweening);

            InputManager.leftViewLocked = false;
            Assert.Equal(new[] { View.LEFT, View.FRONT, View.LEFT, View.FRONT },
                new[] { Turn(KeyCode.E), Turn(KeyCode.E), Turn(KeyCode.Q), Turn(KeyCode.Q) });

            InputManager.isoViewLocked = false;
            // With all views open, E steps FRONT→LEFT→ISO→FRONT and Q walks that cycle backwards.
            Assert.Equal(new[] { View.ISO, View.FRONT, View.LEFT, View.ISO, View.LEFT },
                new[] { Turn(KeyCode.Q), Turn(KeyCode.E), Turn(KeyCode.E), Turn(KeyCode.E), Turn(KeyCode.Q) });
            // Nine turns in total (four plus five), each raising a start and an end event: 9 × 2 =
            // 18.
            Assert.Equal(18, tweening.Count);

            Host.Tap(KeyCode.Space);
            Host.Advance(0.1f);
            Assert.True(PlayerController.Instance.isInAir);
            // A jump leaves the player in the air after 0.1 s, and a turn asked for then leaves
            // the view at LEFT.
            Assert.Equal(View.LEFT, Turn(KeyCode.E));

            Host.Advance(1f);
            var rest = Cam.transform.position;
            // Asking for the view already shown moves the camera without a tween, which is why the
            // count stays 18.
            Events.ViewInputEvent.Invoke(View.LEFT);
            Host.Advance(0.1f);
            Assert.NotEqual(rest, Cam.transform.position);
            Assert.Equal(18, tweening.Count);

            Assert.Equal(View.ISO, Turn(KeyCode.E));
            InputManager.leftViewLocked = true;
            // With LEFT locked again, Q from ISO passes over LEFT and lands on FRONT.
            Assert.Equal(View.FRONT, Turn(KeyCode.Q));
        }
        finally
        {
            InputManager.leftViewLocked = InputManager.isoViewLocked = false;
        }
    }

    // FRONT keeps the nearest block of a screen cell, projects it to the player's depth collectibles follow, hidden ones move away; LEFT likewise along x.
    [Fact]
    public void J11_ProjectionFrontLeftMakesLinedUpBlocksWalkable()
    {
        InputManager.leftViewLocked = false;
        var done = Play.Count(Events.ProjectionCompleteEvent);
        Level(View.FRONT, new Vector3Int(2, 1, 4), (0, 0, 0), (1, 0, 2), (2, 0, 2), (2, 0, 4));
        Assert.True(done() > 0);
        // The finish at (2,1,4) keeps its x and y but is drawn at the player's depth z = 0.
        Near(new Vector3(2, 1, 0), Finish.Instance.dollyScript.offset);
        Near(new Vector3(1, 0.5f, 0), Top(P(1, 0, 2)));
        // Block (2,0,4) shares a screen cell with the nearer (2,0,2), so it is hidden and pushed
        // 256 further: 4 + 256 = 260.
        Near(new Vector3(2, 0.5f, 260), Top(P(2, 0, 4)));
        Assert.False(P(2, 0, 4).isVisible);

        Play.Hold(KeyCode.D, 0.5f);
        var player = PlayerController.Instance;
        Assert.Equal(P(1, 0, 2).myBlock, player.currBlock);
        // Standing on (1,0,2) puts the player at z 2 and 0.75 above the block's centre, and
        // projection now targets that depth.
        Near(new Vector3(player.transform.position.x, 0.75f, 2), player.transform.position);
        Near(new Vector3(0, 0.5f, 2), Top(P(0, 0, 0)));

        Assert.Equal(View.LEFT, Turn(KeyCode.E));
        Near(new Vector3(1, 0.5f, 0), Top(P(0, 0, 0)));
        // In LEFT the depth axis is x, so the hidden block (2,0,2) is pushed to x 2 + 256 = 258.
        Near(new Vector3(258, 0.5f, 2), Top(P(2, 0, 2)));
    }

    // ISO links blocks that meet on screen and projects them next to the player's block, so the player walks across.
    [Fact]
    public void J12_ProjectionIsoLinksScreenNeighboursAndWalksAcross()
    {
        Level(View.ISO, (0, 0, 0), (2, -1, 1));
        Assert.Contains(P(2, -1, 1), P(0, 0, 0).myNeighbours);
        // (2,-1,1) is drawn at (1,0,0), beside the player's block; the shift (-1,1,-1) lies along
        // the same (1,-1,1) line that hidden blocks are moved along further down.
        Near(new Vector3(1, 0.5f, 0), Top(P(2, -1, 1)));

        // Holding D and W together for 0.45 s walks diagonally onto the projected block.
        Host.Press(KeyCode.D);
        Host.Press(KeyCode.W);
        Host.Advance(0.45f);
        Host.Release(KeyCode.D);
        Host.Release(KeyCode.W);
        Host.Advance(0.3f);
        var player = PlayerController.Instance;
        Assert.Equal(P(2, -1, 1).myBlock, player.currBlock);
        Assert.False(player.isInAir);
        Near(new Vector3(2, -0.5f, 1), Top(P(2, -1, 1)));
        // Once the player stands on (2,-1,1), the old start block is the one projected, shifted by
        // (1,-1,1) to (1,-1,1).
        Near(new Vector3(1, -0.5f, 1), Top(P(0, 0, 0)));
    }

    // ISO: a block behind on screen is no neighbour, one enclosed by nearer blocks is hidden, and the player's block gives way to a nearer one on its cell.
    [Fact]
    public void J12_IsoNeighbourEnclosureAndPlayerBlockRules()
    {
        InputManager.isoViewLocked = false;
        Level(View.ISO, (0, 0, 0), (1, 0, 0), (1, 0, 1), (5, 0, 0), (5, 1, 0), (4, 0, 0), (5, 0, -1));
        Assert.Contains(P(1, 0, 0), P(0, 0, 0).myNeighbours);
        Assert.Contains(P(1, 0, 1), P(1, 0, 0).myNeighbours);
        // (1,0,1) touches (1,0,0) on screen but lies behind (0,0,0), so it is not that block's
        // neighbour.
        Assert.DoesNotContain(P(1, 0, 1), P(0, 0, 0).myNeighbours);
        Assert.False(P(5, 0, 0).isVisible);
        // (5,0,0) is surrounded by (5,1,0), (4,0,0) and (5,0,-1), so it is hidden and moved 256
        // steps along (1,-1,1).
        Near(new Vector3(5, 0, 0) + new Vector3(1, -1, 1) * 256 + Vector3.up * 0.5f, Top(P(5, 0, 0)));
        Assert.True(P(5, 1, 0).isVisible);

        Level(View.FRONT, (0, 0, 0), (-1, 1, -1));
        Play.Hold(KeyCode.D, 0.1f);
        var player = PlayerController.Instance;
        var x = player.transform.position.x;
        Assert.Equal(View.ISO, Turn(KeyCode.Q));
        // In ISO, (-1,1,-1) lies on the player's cell one step nearer along (1,-1,1), so it takes
        // over as the player's block and (0,0,0) is hidden.
        Assert.Equal(P(-1, 1, -1).myBlock, player.currBlock);
        Assert.False(P(0, 0, 0).isVisible);
        Host.Advance(0.5f);
        Assert.False(player.isInAir);
        // The player ends up shifted by (-1,1,-1), at 0.75 above the new block's y of 1, giving
        // 1.75.
        Near(new Vector3(x - 1, 1.75f, -1), player.transform.position, 0.1f);
    }

    // World/screen conversion per view (and the camera's), basis, joystick and Euler rounding, parsing, reflection and string helpers.
    [Fact]
    public void J39_UtilityConvertsRoundsAndParses()
    {
        InputManager.leftViewLocked = false;
        Play.Flat();
        var v = new Vector3Int(1, 2, 3);
        // The one-argument overload uses the camera's current view, which is FRONT here, where the
        // mapping is the identity.
        Assert.Equal(v, Utility.WorldToScreen(v));
        Assert.Equal(new Vector3Int(-3, 2, 1), Utility.WorldToScreen(v, View.LEFT));
        Assert.Equal(new Vector3Int(-2, 8, 2), Utility.WorldToScreen(v, View.ISO));
        foreach (var view in new[] { View.FRONT, View.LEFT, View.ISO })
        {
            // The round trip is checked for both the integer and the float overloads in every
            // view.
            Assert.Equal(v, Utility.ScreenToWorld(Utility.WorldToScreen(v, view), view));
            Near(v, Utility.ScreenToWorld(Utility.WorldToScreen((Vector3)v, view), view));
        }
        Host.Advance(0.3f);
        Assert.Equal(View.LEFT, Turn(KeyCode.E));
        // After turning to LEFT, the one-argument overloads follow the camera: (1,2,3) becomes
        // (-3,2,1).
        Assert.Equal(new Vector3Int(-3, 2, 1), Utility.WorldToScreen(v));
        Assert.Equal(v, Utility.ScreenToWorld(new Vector3Int(-3, 2, 1)));

        // The expected value matches 1·up + 2·right = (2,1,0), read as x and y.
        Assert.Equal(new Vector2Int(2, 1), Utility.MultiplyBasis(new Vector2Int(1, 2), Vector3Int.up, Vector3Int.right));
        // RoundJoystick keeps the length and snaps direction to the nearest multiple of 45°:
        // (0.6,0.8) at about 53° snaps to the diagonal, and (-0.3,-0.95) at about -107° snaps to
        // straight down.
        Near(new Vector2(2, 0), Utility.RoundJoystick(new Vector2(2, 0.7f).normalized * 2));
        Near(new Vector2(1, 1).normalized, Utility.RoundJoystick(new Vector2(0.6f, 0.8f)));
        Near(new Vector2(0, -1), Utility.RoundJoystick(new Vector2(-0.3f, -0.95f).normalized));
        Near(new Vector2(1, -1) / Mathf.Sqrt(2), Utility.RotateVec2ByAngle(new Vector2(0.95f, 0.3f).normalized, -45));
        // Each component rounds to the nearest multiple of 90: 44→0, 46→90, -100→-90.
        Near(new Vector3(0, 90, -90), Utility.RoundEuler90(new Vector3(44, 46, -100)));
        Near(new Vector3(1, 2.5f, -3), Utility.GetVec3ByString("(1, 2.5, -3)"));
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // German culture uses a comma as its decimal separator; the finally block restores the
            // previous culture so other tests are unaffected.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Near(new Vector3(1, 2.5f, -3), Utility.GetVec3ByString(new Vector3(1, 2.5f, -3).ToString()));
        }
        finally { CultureInfo.CurrentCulture = culture; }

        Assert.True(Utility.TryGetField(Cam, "currView", out var view2));
        Assert.Equal(View.LEFT, view2);
        Assert.False(Utility.TryGetField(Cam, "noSuchField", out _));
        // Field access here is by name, so this call changes the camera's rotateTime for whatever
        // runs afterwards in this test.
        Utility.SetField(Cam, "rotateTime", 2f);
        Assert.Equal(2f, Utility.GetField(Cam, "rotateTime"));
        Assert.Null(Utility.GetField(null, "rotateTime"));
        // GetDefault returns the type's default value: a boxed 0 for a value type and null for a
        // reference type.
        Assert.Equal(0, Utility.GetDefault(typeof(int)));
        Assert.Null(Utility.GetDefault(typeof(string)));
        // The rest of the string is lowercased as well: "fRONT" becomes "Front".
        Assert.Equal("Front", "fRONT".FirstCharToUpper());
        Assert.Equal("Press any key to continue", Utility.GetAnyKeyStr(Var.ToContinueText));
    }
}
