/*
 * Declares one concrete UnityEvent subclass per payload type and a static registry holding one
 * shared instance per game signal, so senders call Invoke and receivers AddListener without
 * holding references to each other. The fields are created once and live for the whole run, so
 * listeners stay attached until removed. Components in this code add listeners in OnEnable or
 * Start and remove them in OnDisable or OnDestroy to keep destroyed objects from being called.
 */
using OrthoIso;
using UnityEngine.Events;

public class StringEvent : UnityEvent<string>
{
}
public class FloatEvent : UnityEvent<float>
{
}
public class IntEvent : UnityEvent<int>
{
}
public class BoolEvent : UnityEvent<bool>
{
}
public class Vector2Event : UnityEvent<UnityEngine.Vector2>
{
}
public class FocusEvent : UnityEvent<FocusInfo>
{
}
public class ButtonEvent : UnityEvent<UIButtonInfo>
{
}
public class ViewEvent : UnityEvent<View>
{
}
public class CarryEvent : UnityEvent<CarryState>
{
}
public class VolumeEvent : UnityEvent<VolumeType>
{
}

public class SoundEvent : UnityEvent<SoundType>
{
}

public class SoundBoolEvent : UnityEvent<SoundType, bool>
{
}

public static class Events
{
    //input actions
    public static Vector2Event MoveInputEvent = new Vector2Event();
    public static BoolEvent JumpInputEvent = new BoolEvent();
    public static ViewEvent ViewInputEvent = new ViewEvent();
    public static UnityEvent ActionInputEvent = new UnityEvent();
    public static UnityEvent PauseInputEvent = new UnityEvent();
    /// <summary>
    /// UIList keeps only the latest value from this event and applies it in its next Update.
    /// </summary>
    public static Vector2Event UIMoveInputEvent = new Vector2Event();
    /// <summary>
    /// Handled by UIList, which clicks the UIButton on the selected entry and plays the press
    /// sound.
    /// </summary>
    public static UnityEvent UIConfirmEvent = new UnityEvent();
    public static UnityEvent UICancelEvent = new UnityEvent();

    //UI actions
    public static ButtonEvent UILevelSelectFocusEvent = new ButtonEvent();
    public static UnityEvent UIRightEvent = new UnityEvent();
    public static UnityEvent UILeftEvent = new UnityEvent();

    //Various player actions
    public static BoolEvent ViewTweeningEvent = new BoolEvent();
    public static UnityEvent PlayerCoordChangeEvent = new UnityEvent();
    public static UnityEvent PlayerOnLand = new UnityEvent();
    public static UnityEvent ProjectionCompleteEvent = new UnityEvent();
    public static UnityEvent MapChangeEvent = new UnityEvent();
    public static CarryEvent CarryChangeEvent = new CarryEvent();
    public static StringEvent ShowPageEvent = new StringEvent();
    public static BoolEvent InJournalEvent = new BoolEvent();
    public static FocusEvent FocusEvent = new FocusEvent();
    /// <summary>
    /// UIManager shows or hides its pause menu canvas from this flag.
    /// </summary>
    public static BoolEvent PauseUIEvent = new BoolEvent();

    //event for changing volume on slider bar
    public static VolumeEvent VolumeChangeEvent = new VolumeEvent();

    public static BoolEvent FreezeEvent = new BoolEvent();
    public static BoolEvent RotatingEvent = new BoolEvent();
    public static ViewEvent SwipeHintEvent = new ViewEvent();
    public static UnityEvent LevelStartEvent = new UnityEvent();
    public static UnityEvent LevelFinishEvent  = new UnityEvent();
    public static UnityEvent BlockMoveEvent = new UnityEvent();

    public static SoundEvent SEOnceEvent = new SoundEvent();
    /// <summary>
    /// Unlike SEOnceEvent, this pairs the sound type with a bool flag.
    /// </summary>
    public static SoundBoolEvent SELoopEvent = new SoundBoolEvent();
}
