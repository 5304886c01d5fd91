using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Every way to choose k of the items, in their order: [a, b, c].Combinations(2) gives ab, ac, bc.
    /// </summary>
    public static IEnumerable<T[]> Combinations<T>(this IList<T> items, int k, int start = 0)
    {
        if (k == 0)
        {
            yield return new T[0];
            yield break;
        }
        for (int i = start; i <= items.Count - k; i++)
        {
            foreach (T[] rest in items.Combinations(k - 1, i + 1))
            {
                T[] combination = new T[k];
                combination[0] = items[i];
                rest.CopyTo(combination, 1);
                yield return combination;
            }
        }
    }

    /// <summary>
    /// The velocity after bouncing off a surface with this normal.
    /// </summary>
    public static Vector2 FullyBounce(this Vector2 velocity, Vector2 normal)
    {
        return Vector2.Reflect(velocity, normal);
    }
}
