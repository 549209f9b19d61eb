using System;
using System.Collections.Generic;

namespace CyraDor.Model
{
    /// <summary>
    /// Named in-process notifications: records post "TransferStateChanged", mirror records post
    /// "ForbiddenNotification"; listeners are removed by their target object.
    /// </summary>
    public class NotificationCenter
    {
        private static readonly NotificationCenter defaultCenter = new NotificationCenter();

        private readonly List<KeyValuePair<string, Delegate>> listeners = new List<KeyValuePair<string, Delegate>>();

        public static NotificationCenter Default
        {
            get { return defaultCenter; }
        }

        public void AddListener<T>(string name, EventHandler<T> handler) where T : EventArgs
        {
            Add(name, handler);
        }

        public void AddListener(string name, EventHandler handler)
        {
            Add(name, handler);
        }

        /// <summary>
        /// Removes every handler whose method belongs to target.
        /// </summary>
        public void RemoveListener(object target)
        {
            lock (listeners)
            {
                listeners.RemoveAll(l => l.Value.Target == target);
            }
        }

        /// <summary>
        /// Calls each listener of the name whose handler takes this kind of event argument.
        /// </summary>
        public void PostNotification(string name, object sender, EventArgs e)
        {
            List<Delegate> handlers;
            lock (listeners)
            {
                handlers = listeners.FindAll(l => l.Key == name).ConvertAll(l => l.Value);
            }
            foreach (var handler in handlers)
            {
                var parameters = handler.Method.GetParameters();
                if (parameters[1].ParameterType.IsInstanceOfType(e))
                {
                    handler.DynamicInvoke(sender, e);
                }
            }
        }

        private void Add(string name, Delegate handler)
        {
            lock (listeners)
            {
                listeners.Add(new KeyValuePair<string, Delegate>(name, handler));
            }
        }
    }
}
