/*
 * Extends Unity UI's Button so that pointer hover and press are also reported as bool events, and
 * focus shows a highlight object. Each pointer override calls the base first, so normal Button
 * transitions and clicks still run before listeners get true or false.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button that also tells when the pointer hovers or presses it, and that can be focused.
/// </summary>
public class UIButton : UnityEngine.UI.Button
{
    public BoolEvent onHover = new BoolEvent();
    public BoolEvent onPress = new BoolEvent();

    // shown while focused
    public GameObject highlight;

    protected override void Awake()
    {
        base.Awake();
        // The fallback is a direct child named "Highlight". Without one, Focus and UnFocus do
        // nothing.
        if (highlight == null)
        {
            var tr = transform.Find("Highlight");
            if (tr != null) { highlight = tr.gameObject; }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        onHover.Invoke(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        onHover.Invoke(false);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        onPress.Invoke(true);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        onPress.Invoke(false);
    }

    public void Focus()
    {
        if (highlight != null) { highlight.SetActive(true); }
    }

    public void UnFocus()
    {
        if (highlight != null) { highlight.SetActive(false); }
    }
}
