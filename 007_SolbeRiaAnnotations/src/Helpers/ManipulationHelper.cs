using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SolbeRia.Annotations.Tools;
using SolbeRia.Annotations.Utils;

namespace SolbeRia.Annotations.Helpers
{
    public static class ManipulationHelper
    {
        public static double DegreeToRad(double degrees) => degrees * Math.PI / 180;

        /// <summary>
        /// Tracks the fingers in <paramref name="touches"/> and returns the change that a move
        /// makes: with one finger a translation, with two a scale about the other finger by the
        /// ratio of their distances. Pressed and released return identity.
        /// </summary>
        public static SKMatrix ManageTouch(Dictionary<long, SKPoint> touches, long touchId, TouchType touchType, SKPoint point)
        {
            SKMatrix change = SKMatrix.Identity;
            switch (touchType)
            {
                case TouchType.Pressed:
                    touches[touchId] = point;
                    break;
                case TouchType.Moved:
                    if (touches.TryGetValue(touchId, out SKPoint previous))
                    {
                        if (touches.Count > 1)
                        {
                            SKPoint pivot = touches.First(t => t.Key != touchId).Value;
                            float previousDistance = new Vector(previous.X - pivot.X, previous.Y - pivot.Y).Length();
                            float scale = new Vector(point.X - pivot.X, point.Y - pivot.Y).Length() / previousDistance;
                            if (previousDistance > 0)
                            {
                                change = SKMatrix.CreateScale(scale, scale, pivot.X, pivot.Y);
                            }
                        }
                        else
                        {
                            change = SKMatrix.CreateTranslation(point.X - previous.X, point.Y - previous.Y);
                        }
                        touches[touchId] = point;
                    }
                    break;
                case TouchType.Released:
                    touches.Remove(touchId);
                    break;
            }
            return change;
        }
    }
}
