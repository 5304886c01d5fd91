/*
 * Draws random items without replacement from a List used as a stack. Each drawn item is removed
 * by moving the last item into its slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomUtils
{
    public static List<T> CreateStack<T>(T[] oldStack)
    {
        List<T> newStack = new List<T>();
        newStack.AddRange(oldStack);
        return newStack;
    }

    public static List<T> CreateStack<T>(int size)
    {
        List<T> newStack = new List<T>();
        newStack.Capacity = size;
        return newStack;
    }

    public static void RemoveFromStack<T>(int index, List<T> stack)
    {
        // Order is not kept. An empty list or an out-of-range index throws.
        int lastIndex = stack.Count - 1;
        T lastItem = stack[lastIndex];
        stack[index] = lastItem;
        stack.RemoveAt(stack.Count - 1);
    }

    public static T RandomDrawFromStack<T>(List<T> stack)
    {
        // The upper bound is exclusive. On an empty list the indexing that follows throws.
        int index = UnityEngine.Random.Range(0, stack.Count);
        T item = stack[index];
        RemoveFromStack<T>(index, stack);
        return item;
    }
}
