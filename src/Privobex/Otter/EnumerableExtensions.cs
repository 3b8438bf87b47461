/*
 * Helpers over sequences: bulk-adding into a collection, testing that a sequence holds a single
 * matching item, and walking a dependency graph either as a lazy, de-duplicated depth-first
 * closure or as an eager topological order. Both graph walks take a callback giving each node's
 * neighbours and an optional comparer, with the type's default comparer used when none is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privobex.Otter;

public static class EnumerableExtensions
{
    public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> range)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));
        if (range == null)
            throw new ArgumentNullException(nameof(range));

        foreach (var item in range)
        {
            source.Add(item);
        }
    }
    /// <summary>
    /// Returns true only when the sequence has at most one element and that element passes the
    /// predicate: [5] with x =&gt; x &gt; 3 gives true, [5, 6] fails at the second item, and an
    /// empty sequence gives true.
    /// </summary>
    public static bool OnlyOne<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
    {
        bool found = false;
        foreach (var item in source)
        {
            if (found || !predicate(item))
            {
                return false;
            }
            found = true;
        }
        return true;
    }

    public static IEnumerable<T> GetAllDependenciesInclusive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> getDependencies) => GetAllDependenciesInclusive(source, getDependencies, null);
    public static IEnumerable<T> GetAllDependenciesInclusive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> getDependencies, IEqualityComparer<T>? comparer)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));
        if (getDependencies == null)
            throw new ArgumentNullException(nameof(getDependencies));

        var itemComparer = comparer ?? EqualityComparer<T>.Default;
        // Wrapping the walk in a one-element Repeat defers it, so each enumeration of the result
        // gets its own visited set and reads source and the callback again.
        return Enumerable.Repeat(0, 1).SelectMany(_ =>
        {
            var visited = new HashSet<T>(itemComparer);
            return source.SelectMany(item => GetDependencies(item, visited));
        }).Distinct(itemComparer);

        IEnumerable<T> GetDependencies(T item, HashSet<T> visited)
        {
            // Pre-order walk: a node is yielded before its dependencies, and the visited set stops
            // both repeats and endless recursion on cycles.
            if (visited.Add(item))
            {
                yield return item;
                foreach (var dep in getDependencies(item))
                {
                    foreach (var d in GetDependencies(dep, visited))
                    {
                        yield return d;
                    }
                }
            }
        }
    }
    public static IEnumerable<T> TopologicalSort<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> getEdges) => TopologicalSort(source, getEdges, null);
    /// <summary>
    /// Runs at once, not lazily, and returns a list in which each node follows everything its edges
    /// reach: with A → B and B → C, source [A] gives C, B, A.
    /// </summary>
    public static IEnumerable<T> TopologicalSort<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> getEdges, IEqualityComparer<T>? comparer)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));
        if (getEdges == null)
            throw new ArgumentNullException(nameof(getEdges));

        var sorted = new List<T>();
        var visited = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);
        var tempMarked = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);

        foreach (var item in source)
        {
            visit(item);
        }

        return sorted;

        void visit(T node)
        {
            // A node still on the current path was reached again through its own edges, which
            // means a cycle.
            if (tempMarked.Contains(node))
                throw new InvalidOperationException("Sequence contains circular dependencies.");

            if (!visited.Contains(node))
            {
                tempMarked.Add(node);
                foreach (var x in getEdges(node))
                    visit(x);
                visited.Add(node);
                tempMarked.Remove(node);
                sorted.Add(node);
            }
        }
    }
}
