/*
 * Extension methods that apply Add, Remove or Insert to a collection on the WPF dispatcher thread.
 * Each method runs the change directly when it is already on that thread. From another thread, the
 * Async variants queue the change with BeginInvoke and return at once, while the others use Invoke
 * and block until the change has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading;

namespace CyraDor.ViewModel
{
    public static class ObservableCollectionExtension
    {
        public static void AddOnUIAsync<T>(this ICollection<T> collection, T item)
        {
            Action action = () => collection.Add(item);

            // Application.Current must exist; outside a running WPF application this throws
            // NullReferenceException.
            if (Thread.CurrentThread.Equals(Application.Current.Dispatcher.Thread))
            {
                collection.Add(item);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// The bool result of Remove is dropped in every variant, so callers cannot tell whether
        /// the item was present.
        /// </summary>
        public static void RemoveOnUIAsync<T>(this ICollection<T> collection, T item)
        {
            Action action = () => collection.Remove(item);

            if (Thread.CurrentThread.Equals(Application.Current.Dispatcher.Thread))
            {
                collection.Remove(item);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        public static void InsertOnUIAsync<T>(this Collection<T> collection, int index, T item)
        {
            // The index is captured now but used when the dispatcher runs the action, so changes
            // queued ahead of it can shift or invalidate that position.
            Action action = () => collection.Insert(index, item);

            if (Thread.CurrentThread.Equals(Application.Current.Dispatcher.Thread))
            {
                collection.Insert(index, item);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        public static void AddOnUI<T>(this ICollection<T> collection, T item)
        {
            Action action = () => collection.Add(item);

            if (Thread.CurrentThread.Equals(Application.Current.Dispatcher.Thread))
            {
                collection.Add(item);
            }
            else
            {
                // Invoke blocks the caller until the UI thread runs the change, so a UI thread
                // that is itself waiting on this caller would deadlock.
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        public static void RemoveOnUI<T>(this ICollection<T> collection, T item)
        {
            Action action = () => collection.Remove(item);

            if (Thread.CurrentThread.Equals(Application.Current.Dispatcher.Thread))
            {
                collection.Remove(item);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        public static void InsertOnUI<T>(this Collection<T> collection, int index, T item)
        {
            Action action = () => collection.Insert(index, item);

            if (Thread.CurrentThread.Equals(Application.Current.Dispatcher.Thread))
            {
                collection.Insert(index, item);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }
    }
}
