/// <summary>
/// Camera views; NEXT, PREV and NONE are only used as view input.
/// </summary>
public enum View
{
    FRONT,
    LEFT,
    ISO,
    NEXT,
    PREV,
    NONE
}

/// <summary>
/// Side of a block. The first four are in turning order, as Quad.Rotate needs.
/// </summary>
public enum QuadDir
{
    /// <summary>
    /// TOP, BOTTOM and NONE come after the four turning sides, so the sides keep indices 0 to 3.
    /// </summary>
    FRONT = 0,
    RIGHT = 1,
    BACK = 2,
    LEFT = 3,
    TOP,
    BOTTOM,
    NONE
}

public enum QuadFacing
{
    FACE,
    BACK,
    SIDE,
    NONE
}

public enum CarryState
{
    None,
    ReadyToCarry,
    Carrying
}

public enum AnimState
{
    None,
    Idle,
    Walk,
    Jump,
    Fall,
    Carry,
    Drop
}

public enum SoundType
{
    FrogMove,
    FrogJump,
    FrogLand,
    CameraMove,
    ButtonPress,
    ButtonRelease,
    CircuitConnect,
    PieceCombine,
    Appear,
    Disappear,
    Finish,
    UIButtonPress
}

/// <summary>
/// Volume channels; each name makes the AudioConfig key "[name]Volume".
/// </summary>
public enum VolumeType
{
    Master,
    BGM,
    SE
}

public enum CollectType
{
    ShowHint,
    HintFront,
    HintLeft,
    HintIso,
    UnlockLeft,
    UnlockIso
}

public enum PieceFamily
{
    Supporter,
    Incline
}

/// <summary>
/// Kinds of input device; Hint indexes its materials and ratios by them.
/// </summary>
public enum InputType
{
    /// <summary>
    /// Order matters: these values index Hint.platformMats and the inner lists of Hint's ratios, so
    /// adding a type needs entries in both.
    /// </summary>
    Keyboard,
    Gamepad,
    Touch,
    Mouse
}

namespace OrthoIso
{
    /// <summary>
    /// Kind of hint; Hint indexes its ratios by it.
    /// </summary>
    public enum HintType
    {
        /// <summary>
        /// Order must match the rows of Hint's ratios table; reordering swaps the icon scales.
        /// </summary>
        BUTTON,
        CARRYABLE,
        DIRECTION
    }

    /// <summary>
    /// Where the camera focuses when a mech fires.
    /// </summary>
    public enum FocusEnum
    {
        Self,
        Target,
        Both
    }
}
