// Stand-in for the Lean Touch input library: the scripts only import its namespace, so it holds one empty type.
namespace Lean.Touch
{
    /// <summary>
    /// Placeholder that makes the namespace exist.
    /// </summary>
    internal static class LeanTouchPlaceholder
    {
    }
}
