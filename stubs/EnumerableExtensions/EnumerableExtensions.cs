// Stand-in for the EnumerableExtensions library, written from this program's calls.
using System;
using System.Collections.Generic;

namespace EnumerableExtensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
