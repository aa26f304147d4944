// Stand-in for the editor's Reorderable list attribute (ReorderableAttribute, global namespace): in the
// Unity editor it draws an array as a reorderable list; here it marks the field and does nothing.
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class ReorderableAttribute : Attribute
{
}
