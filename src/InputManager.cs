/*
 * Polls Unity's Input every frame and turns keys and the on-screen flags into Events calls. Only
 * move, jump and view input check their locks; action, pause and menu events fire whatever the
 * lock flags hold. VirtualInput records which kind of device was used last.
 */
using OrthoIso;
using UnityEngine;

/// <summary>
/// The device that the player used last.
/// </summary>
public static class VirtualInput
{
    /// <summary>
    /// Touch wins in a frame where a key and an on-screen button are both used, because it is set
    /// second.
    /// </summary>
    public static InputType CurrentInputType = InputType.Keyboard;
}

/// <summary>
/// Turns the keyboard and the on-screen buttons into the game's input events, held back by the locks.
/// </summary>
public class InputManager : MonoBehaviour
{
    private static InputManager instance;
    /// <summary>
    /// Falls back to a scene search, so a caller whose Awake runs before this one's still gets the
    /// manager.
    /// </summary>
    public static InputManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<InputManager>();
            }
            return instance;
        }
    }

    public static bool leftViewLocked = false;
    public static bool isoViewLocked = false;
    public static bool moveLocked = false;
    public static bool viewChangeLocked = false;
    public static bool jumpLocked = false;

    // set by the on-screen buttons
    public bool mobileInputJump;
    /// <summary>
    /// Jump is read as a held button, while action fires only on the frame this flag turns true.
    /// </summary>
    public bool mobileInputAction;

    /// <summary>
    /// These hold the previous frame's values, for edge detection.
    /// </summary>
    private bool lastJump;
    private bool lastMobileAction;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (Input.anyKeyDown)
        {
            VirtualInput.CurrentInputType = InputType.Keyboard;
        }
        if (mobileInputJump || mobileInputAction)
        {
            VirtualInput.CurrentInputType = InputType.Touch;
        }

        var move = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        if (!moveLocked)
        {
            // The event is sent on every unlocked frame, even when the vector is zero, so
            // listeners see the stick or keys being released.
            Events.MoveInputEvent.Invoke(move);
        }

        bool jump = Input.GetKey(KeyCode.Space) || mobileInputJump;
        // Jump is sent only on a change: true once at press and false once at release. lastJump
        // updates even while jumpLocked is set, so a press held through the lock is not sent after
        // it lifts until it is released and pressed again.
        if (jump != lastJump && !jumpLocked)
        {
            Events.JumpInputEvent.Invoke(jump);
        }
        lastJump = jump;

        if (!viewChangeLocked)
        {
            // Q and E also raise UILeftEvent and UIRightEvent below, so one press sends both the
            // view event and the menu event.
            if (Input.GetKeyDown(KeyCode.E)) { Events.ViewInputEvent.Invoke(View.NEXT); }
            if (Input.GetKeyDown(KeyCode.Q)) { Events.ViewInputEvent.Invoke(View.PREV); }
        }

        bool action = Input.GetKeyDown(KeyCode.F) || (mobileInputAction && !lastMobileAction);
        lastMobileAction = mobileInputAction;
        if (action)
        {
            Events.ActionInputEvent.Invoke();
        }

        // Escape both raises the event and toggles pause itself.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Events.PauseInputEvent.Invoke();
            LevelLoader.ToggleGamePause();
        }

        // menus
        var uiMove = Vector2.zero;
        // Later lines win in the same frame: W together with S gives y = -1.
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W)) { uiMove.y = 1; }
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S)) { uiMove.y = -1; }
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)) { uiMove.x = 1; }
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)) { uiMove.x = -1; }
        if (uiMove != Vector2.zero) { Events.UIMoveInputEvent.Invoke(uiMove); }
        if (Input.GetKeyDown(KeyCode.Return)) { Events.UIConfirmEvent.Invoke(); }
        if (Input.GetKeyDown(KeyCode.Backspace)) { Events.UICancelEvent.Invoke(); }
        if (Input.GetKeyDown(KeyCode.Q)) { Events.UILeftEvent.Invoke(); }
        if (Input.GetKeyDown(KeyCode.E)) { Events.UIRightEvent.Invoke(); }
    }
}
