using System.Collections.Generic;

namespace cyravik.Services.Common
{
    /// <summary>
    /// Splitting of id lists into batches, so NHibernate queries stay under the parameter limit.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items in consecutive batches of at most size items, in their order.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> source, int size)
        {
            var batch = new List<T>(size);
            foreach (T item in source)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    yield return batch;
                    batch = new List<T>(size);
                }
            }

            if (batch.Count > 0)
            {
                yield return batch;
            }
        }
    }
}
