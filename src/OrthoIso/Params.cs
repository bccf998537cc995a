using UnityEngine;

namespace OrthoIso
{
    /// <summary>
    /// Where the camera follows, and its offset from there.
    /// </summary>
    public struct CameraFocusParam
    {
        /// <summary>
        /// The point the camera follows; focusOffset is its offset from this point.
        /// </summary>
        public Vector3 focusCenterPos;
        public Vector3 focusOffset;

        public CameraFocusParam(Vector3 focusCenterPos, Vector3 focusOffset)
        {
            this.focusCenterPos = focusCenterPos;
            this.focusOffset = focusOffset;
        }
    }
}

/// <summary>
/// A button that the pointer entered (isHover) or left.
/// </summary>
public struct UIButtonInfo
{
    /// <summary>
    /// The button that raised the event; isHover is true when the pointer entered it and false when
    /// it left.
    /// </summary>
    public UIButton button;
    public bool isHover;

    public UIButtonInfo(UIButton button, bool isHover)
    {
        this.button = button;
        this.isHover = isHover;
    }
}
