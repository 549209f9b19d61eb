/*
 * Process-wide static state for the editor: a shared list of selected recordings, a current
 * playback position with its snapshot image, and shortcuts that read the current project from
 * ProjectManager.Current on every call. The position and the snapshot each sit behind their own
 * lock, so reading or writing one never waits on the other. The shortcuts keep no copy of the
 * project, so they follow every project switch.
 */
using TORBENIX.Basics;
using TORBENIX.Projects.DiskMenus;
using System.Threading;
using System.Windows.Media.Imaging;
namespace TORBENIX.Projects
{
    public class Context
    {
        private static object thisLock = new object();
        /// <summary>
        /// Static, so the selection is shared by every caller and outlives project switches;
        /// ProjectManager.Load empties it and selects index 0 after each load.
        /// </summary>
        private static VideoTrackList _selectedRecordings = new VideoTrackList();

        public static VideoTrackList SelectedRecordings
        {
            get
            {
                return Context._selectedRecordings;
            }
            set
            {
                // Refills the existing list instead of replacing it, so code that got the list
                // from the getter earlier sees the new selection.
                Context._selectedRecordings.Clear();
                Context._selectedRecordings.AddRange(value);
            }
        }

        public static VideoTrack Recording
        {
            get
            {
                // Throws NullReferenceException when no project is current, for example right
                // after ProjectManager.Close.
                return Projects.ProjectManager.Current.Recording;
            }
        }

        private static object lockPosition = new object();
        private static IndexerPos _currentPosition;
        public static IndexerPos CurrentPosition
        {
            get
            {
                object syncRoot;
                IndexerPos currentPosition;
                Monitor.Enter(syncRoot = Context.lockPosition);
                try
                {
                    currentPosition = Context._currentPosition;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                return currentPosition;
            }
            set
            {
                object syncRoot;
                Monitor.Enter(syncRoot = Context.lockPosition);
                try
                {
                    Context._currentPosition = value;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        private static object lockSnapshot = new object();
        /// <summary>
        /// Kept as object; only the BitmapSource setter writes it, so the cast on read always holds
        /// and a stored null reads back as null.
        /// </summary>
        private static object _currentPositionSnapshot;

        public static BitmapSource CurrentPositionSnapshot
        {
            get
            {
                object syncRoot;
                BitmapSource currentPositionSnapshot;
                Monitor.Enter(syncRoot = Context.lockSnapshot);
                try
                {
                    currentPositionSnapshot = (BitmapSource)Context._currentPositionSnapshot;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                return currentPositionSnapshot;
            }
            set
            {
                object syncRoot;
                Monitor.Enter(syncRoot = Context.lockSnapshot);
                try
                {
                    Context._currentPositionSnapshot = value;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        public static DiskMenu Menu
        {
            get
            {
                return Projects.ProjectManager.Current.Menu;
            }
        }

        public static Project Project
        {
            get
            {
                // Unlike Recording and Menu, this returns null instead of throwing when no project
                // is current.
                return Projects.ProjectManager.Current;
            }
        }
    }
}
