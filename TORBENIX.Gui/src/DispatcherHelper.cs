using System;
using System.Windows;

namespace TORBENIX.Gui
{
    /// <summary>
    /// Runs code synchronously on the application's UI thread, from any thread.
    /// </summary>
    public static class DispatcherHelper
    {
        public static void Invoke(Action action)
        {
            Invoke((Delegate)action);
        }

        public static object Invoke(Delegate method, params object[] args)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            if (dispatcher == null || dispatcher.CheckAccess())
                return method.DynamicInvoke(args);
            return dispatcher.Invoke(method, args);
        }
    }
}
