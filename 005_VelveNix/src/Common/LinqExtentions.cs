using System;
using System.Collections.Generic;
using System.Linq;

namespace VelveNix.Common
{
    public static class LinqExtentions
    {
        /// <summary>
        /// Split list of data by given size.
        /// e.g split a list into chunks of 10.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> input, int size)
        {
            return input.Select((a, i) => new { Item = a, Index = i })
            .GroupBy(a => a.Index / size).Select(c => c.Select(d => d.Item));
        }
    }
}
