// Stands in for LINQ to GameObject (namespace Unity.Linq): Descendants / DescendantsAndSelf (depth-first
// through the transform children, inactive objects included, empty for a destroyed origin), OfComponent<T>
// and a non-generic ForEach (a generic one would clash with Tulip.Extensions.ForEach<T>).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        public static IEnumerable<GameObject> Descendants(this GameObject origin) { return Walk(origin, false); }

        public static IEnumerable<GameObject> DescendantsAndSelf(this GameObject origin) { return Walk(origin, true); }

        static IEnumerable<GameObject> Walk(GameObject origin, bool self)
        {
            if (origin == null) yield break;
            foreach (var g in self ? origin.Hierarchy() : origin.Hierarchy().Skip(1)) yield return g;
        }

        /// <summary>The component T of each object that has one.</summary>
        public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component
        {
            foreach (var g in source)
            {
                var c = g.GetComponent<T>();
                if (c != null) yield return c;
            }
        }

        public static void ForEach(this IEnumerable<GameObject> source, Action<GameObject> action)
        {
            foreach (var g in source) action(g);
        }
    }
}
