// Stand-in for the inspector attribute ExposeMethod, written from its caller in src/ (SpriteDisplayer, which has no
// using for HeavyDutyInspector, so it is declared in the global namespace): marks a method that the editor's
// inspector offers to call. Inspector-only; nothing reads it when the game runs.
using System;

[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class ExposeMethodAttribute : Attribute
{
}
