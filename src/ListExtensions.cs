/*
 * Extension helpers for taking items from a list: one removes and returns a random item, the other
 * reads an item by index without removing it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    public static T Draw<T>(this List<T> list)
    {
        if (list.Count == 0) return default;
        // Unity's integer Random.Range excludes its upper bound, so the index lies between 0 and
        // Count-1.
        int index = Random.Range(0, list.Count);
        T item = list[index];
        // Remove deletes the first equal element; with [A, B, A] and index 2, the A at index 0 is
        // removed, and the returned value is the same.
        list.Remove(item);
        return item;
    }

    public static T DrawSpecial<T>(this List<T> list, int index)
    {
        if (list.Count == 0) return default;
        // The item is not removed, and an index outside 0 to Count-1 throws
        // ArgumentOutOfRangeException.
        return list[index];
    }
}
