/*
 * Stores a serializable float interval as public Min and Max bounds, exposing their difference.
 */
using System;
using UnityEngine;

namespace DrawHome
{
    [Serializable]
    public struct RangeFloat
    {
        public float Min;
        public float Max;

        public RangeFloat(float _min, float _max)
        {
            Min = _min;
            Max = _max;
        }

        /// <summary>
        /// Min and Max are never reordered, so Min 5, Max 2 gives -3.
        /// </summary>
        public float RangeLength { get { return Max - Min; } }
    }

}
