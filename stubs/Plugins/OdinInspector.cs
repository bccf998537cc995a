// Stand-in for Sirenix.OdinInspector attributes (Odin Inspector editor plugin, not available here): inspector-only markers with no runtime effect.
using System;

namespace Sirenix.OdinInspector
{
    public enum InlineEditorModes
    {
        GUIOnly,
        GUIAndHeader,
        GUIAndPreview,
        SmallPreview,
        LargePreview,
        FullEditor
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ShowInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class InlineEditorAttribute : Attribute
    {
        public InlineEditorAttribute(InlineEditorModes inlineEditorMode = InlineEditorModes.GUIOnly)
        {
        }
    }
}
