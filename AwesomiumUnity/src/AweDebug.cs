/*
 * Thin static wrappers that send plugin log and error messages to Unity's Debug console.
 */
using UnityEngine;

namespace Awesomium.Unity
{
    static class AweDebug
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void PrintError(string message)
        {
            Debug.LogError(message);
        }
    }
}
