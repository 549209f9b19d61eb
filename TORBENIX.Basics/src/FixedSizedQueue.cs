/*
 * A queue that keeps only the newest Limit items and drops the oldest on each Enqueue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace TORBENIX.Basics {
    public class FixedSizedQueue<T> : IEnumerable<T> {
        private ConcurrentQueue<T> q = new ConcurrentQueue<T>();
        private Object lockObject = new Object();
        public int Limit { get; set; }

        public void Enqueue(T obj) {
            lock (lockObject) {
                q.Enqueue(obj);

                // Trimming runs under the same lock as the add, so concurrent Enqueue calls each
                // leave at most Limit items; with Limit at 0 (its default) or below, every add
                // empties the queue again.
                while (q.Count > Limit) {
                    T temp;
                    q.TryDequeue(out temp);
                }
            }
        }

        public IEnumerator<T> GetEnumerator() {
            return this.q.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }
    }
}
