using System;

namespace CyraDor.Model
{
    /// <summary>
    /// Posted as "ForbiddenNotification" when the user turns off the mirrored notices of an app.
    /// </summary>
    public class ForbiddenEventArgs : EventArgs
    {
        public ForbiddenEventArgs(string packageName)
        {
            PackageName = packageName;
        }

        public string PackageName { get; private set; }
    }
}
