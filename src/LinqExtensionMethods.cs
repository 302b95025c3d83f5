/*
 * Small LINQ helpers. Return wraps one value in a sequence, and StartWith puts a value in front of
 * a sequence. Flatten walks a tree depth-first and yields each node before its children. A node
 * whose selector returns null counts as a leaf.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal static class LinqExtensionMethods
{
    public static IEnumerable<T> Return<T>(T element)
    {
        yield return element;
    }
    public static IEnumerable<T> StartWith<T>(this IEnumerable<T> list, T element)
    {
        return Return(element).Concat(list);
    }
    public static IEnumerable<TEntity> Flatten<TEntity>(
                    this TEntity element,
                    Func<TEntity, IEnumerable<TEntity>> childSelector)
    {
        if (childSelector(element) == null)
        {
            return new List<TEntity>() { element };
        }
        else
        {
            // A root A with children B (which has child C) and D yields A, B, C, D.
            return childSelector(element)
                       .SelectMany(child => child.Flatten(childSelector))
                       .StartWith(element);
        }
    }
}
