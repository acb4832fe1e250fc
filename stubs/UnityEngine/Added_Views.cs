// Stand-in for the Unity members that the catalogue, paving-template and UI-box classes of 001 add to the list.
using System;

namespace UnityEngine
{
    public static partial class Mathf
    {
        public static float Log(float f, float p) => (float)Math.Log(f, p);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    }
}
