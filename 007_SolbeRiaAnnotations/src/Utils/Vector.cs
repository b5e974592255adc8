/*
 * Immutable 2D vector with one operation, its length.
 */
using System;

namespace SolbeRia.Annotations.Utils
{
    /// <summary>
    /// A 2D vector.
    /// </summary>
    public struct Vector
    {
        public Vector(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        /// <summary>
        /// Euclidean length computed in float: for (3, 4) it returns 5.
        /// </summary>
        public float Length() => (float)Math.Sqrt(X * X + Y * Y);
    }
}
