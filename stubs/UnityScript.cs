// Stand-in for UnityScript's runtime library (UnityScript.Lang): the built-in functions the
// scripts call.
namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        /// <summary>The whole-number part of a value.</summary>
        public static int parseInt(float value) => (int)value;
    }
}
