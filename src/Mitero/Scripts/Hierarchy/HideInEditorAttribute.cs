/*
 * Field-only marker attribute; it holds no data or behavior of its own.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class HideInEditorAttribute : Attribute
{
    public HideInEditorAttribute()
    {
    }
}
