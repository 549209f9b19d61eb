/*
 * Gathers static helpers used across the application: delayed calls posted back to a dispatcher,
 * next-free file names and export-name checks, byte-pattern search, disk, RAM and folder-size
 * queries, process start and foreground handling, public-IP, ping and DNS checks, recursive
 * deletes and temp-file cleanup, CRC-32 checksums with a machine ID built on them, and screensaver
 * switches. Most methods are independent; they read configuration through the UserSetting and
 * MyAppConfig singletons and report through Log. Shared static state lives in lazily filled caches
 * (cluster size per drive, total RAM, the machine ID) and in the CRC-32 table and register, which
 * both checksum methods reset through FillCRC32Lookup before feeding bytes. DelayCall shares one
 * counter across calls so that only the newest of overlapping delayed calls runs its action.
 */
namespace TORBENIX.Basics
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using System.ComponentModel;
    using Microsoft.VisualBasic.Devices;
    using Microsoft.VisualBasic.FileIO;
    using Renci.SshNet;

    public partial class Util
    {
        /// <summary>
        /// Members carry implicit values in declaration order, NONE = 0, HDDISK = 1 up to REWRITE =
        /// 10, so inserting a member anywhere but at the end shifts the numbers that are already
        /// stored.
        /// </summary>
        public enum ExportType
        {
            // *don't* renumber these, they are used in the DB
            NONE,
            HDDISK,
            DVDDISK,
            DEVICE,
            DEVICETECHNIPORT,
            RECODE,
            M2TS,
            TS,
            MPEGELEMENT,
            MPEGPS,
            REWRITE
        }

        /// <summary>
        /// Ticket counter shared by every DelayCall; a sleeping delayed call runs its action only
        /// if this still equals the ticket it drew, so any newer call cancels the older pending
        /// ones.
        /// </summary>
        private static int delayCallHash;
        /// <summary>
        /// Dispatcher and task of the last DelayCall that became the tracked task; together they
        /// decide which branch the next DelayCall takes.
        /// </summary>
        private static Dispatcher delayedDispatcher;
        private static Task delayedTask;
        public static Dispatcher MainWindowDispatcher;

        public static IntPtr MainWindowHwnd;
        public static bool IsApplicationAlive;
        /// <summary>
        /// Show commands for ShowWindowAsync; BringProcessToForground passes SW_RESTORE to bring
        /// back a minimized window before activating it.
        /// </summary>
        private const int SW_HIDE = 0;
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SW_RESTORE = 9;
        private const int SW_SHOWDEFAULT = 10;

        public const int BackupId = -1;
        /// <summary>
        /// Created on the first GetAvailableRAM call and reused afterwards, so the counter is
        /// opened once per process.
        /// </summary>
        private static PerformanceCounter _ramCounter;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest,
            int nWidth, int nHeight, IntPtr hdcSrc,
            int nXSrc, int nYSrc, int dwRop);

        [DllImport("user32")]
        private static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO piconinfo);

        /// <summary>
        /// Mirrors the Win32 rectangle: four edges, not a size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Turns edges into position plus size, e.g. left 10, top 20, right 110, bottom 70
            /// gives a 100 x 50 rectangle at (10, 20).
            /// </summary>
            public static implicit operator System.Drawing.Rectangle(RECT rect)
            {
                return new System.Drawing.Rectangle(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
            }
        }

        private struct ICONINFO
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        /// <summary>
        /// Total physical memory in MB; 0 means it has not been read yet, which is the cache test
        /// in GetTotalRAM.
        /// </summary>
        private static long _ramTotalMB;
        /// <summary>
        /// Cluster size in bytes per drive string exactly as passed to GetClusterSizeOfDisk;
        /// created on first use.
        /// </summary>
        private static Dictionary<string, long> _diskClusterSize;
        /// <summary>
        /// Total physical memory in bytes for RamPageSize; 0 means not yet read.
        /// </summary>
        private static long _ramPageSize;

        /// <summary>Contains the hash of the current, computer dependent ID</summary>
        private static string _pcId;

        /// <summary>
        /// 256-entry CRC-32 table; FillCRC32Lookup builds it the first time it runs, and
        /// UpdateCRC32 indexes into it, so UpdateCRC32 needs FillCRC32Lookup to have run first.
        /// </summary>
        private static uint[] _arrCRC32Lookup;

        private const int DCX_WINDOW = 1;
        private const int DCX_CACHE = 2;
        private const int DCX_LOCKWINDOWUPDATE = 1024;
        private const int SRCCOPY = 13369376;
        private const int CAPTUREBLT = 1073741824;

        #region Delay
        /// <summary>
        ///  delay any function execution outside of the main thread to prevent frontend freezes (!not safe with global variables!)
        /// 
        /// remarks:
        /// this blocks a background thread (≠ main thread)
        /// </summary>
        /// <param name="msec">Time to wait</param>
        /// <param name="fn">function that should be executed later</param>
        /// <returns>void</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelayCall(int msec, Action fn)
        {
            // Interlocked gives every call its own increasing ticket even when callers race; e.g.
            // three quick calls draw 1, 2 and 3, and only ticket 3 can still match when its sleep
            // ends.
            var currentHash = Interlocked.Increment(ref delayCallHash);

            // Taken on the caller's thread so fn is posted back to that thread's dispatcher rather
            // than run on the task thread.
            var dispatcher = Dispatcher.CurrentDispatcher;

            Action delayedCall = () =>
            {
                // Blocks the task's thread for the whole delay, never the caller.
                Thread.Sleep(msec);

                // Debounce test: calls at 0 ms and 100 ms with msec 500 wake at 500 ms and 600 ms;
                // the first sees ticket 2 instead of 1 and drops its action, the second runs it.
                if (delayCallHash == currentHash)
                {
                    dispatcher.BeginInvoke(fn);
                }
            };

            // Every call starts its own long-running task in either branch; the condition only
            // decides whether the new task replaces the tracked one, which happens when there is
            // none, it is no longer running, or the caller's dispatcher differs.
            if (delayedTask == null || delayedTask.Status != TaskStatus.Running || delayedDispatcher != dispatcher)
            {
                delayedDispatcher = dispatcher;

                delayedTask = Task.Factory.StartNew(delayedCall, TaskCreationOptions.LongRunning);
            }
            else
            {
                new Task(delayedCall, TaskCreationOptions.LongRunning).Start();
            }
        }
        #endregion

        #region Path/file values
        public static string WorkingFolder { get; set; }

        #region MultipleFilesToSingleFile

        /// <summary>
        /// make a single file from multiple files (xp and win 10, special merge chars for bin files)
        /// </summary>
        /// <param name="dirPath">full directory, e.g. d:\tmp\</param>
        /// <param name="sourceFiles">simple filenames, e.g. (file1.txt, "some stuff.mkv")</param>
        /// <param name="destFile">simple filename, e.g. all.mkv</param>
        /// <param name="progressCallback">!ignore at the moment as no way to get progress status!</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MultipleFilesToSingleFile(string dirPath, List<string> sourceFiles, string destFile, Action<int> progressCallback = null)
        {
            // The merge runs on a BackgroundWorker, so this method returns before any byte is
            // copied and gives the caller nothing to wait on.
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (sender, e) =>
            {
                // Joined names serve only the log line, e.g. "a.bin + b.bin".
                string input = string.Join(" + ", sourceFiles);

                Log.Write(Log.Level.Info, "Bin-Merge - in: {0} out: {1}", input, destFile);

                // File.Create makes or truncates the target inside dirPath, and the sources are
                // appended whole in list order, so the list order becomes the byte order of the
                // output.
                using (var output = File.Create(Path.Combine(dirPath, destFile)))
                {
                    foreach (var sourceFile in sourceFiles)
                        using (var source = File.OpenRead(Path.Combine(dirPath, sourceFile)))
                            source.CopyTo(output);
                }
            };
            // A missing source or an output that cannot be written ends the merge; it is logged
            // as a failure, not left as a finished merge.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                    Log.Write(Log.Level.Error, "Bin-Merge failed: {0} ({1})", destFile, e.Error.Message);
            };
            worker.RunWorkerAsync();
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int DetermineLCM(int a, int b)
        {
            Contract.Requires<ArgumentOutOfRangeException>(a != 0);
            Contract.Requires<ArgumentOutOfRangeException>(b != 0);

            // Euclid by repeated subtraction finds the greatest common divisor: a = 4, b = 6 gives
            // (4, 2) and then (2, 2), so the divisor is 2.
            var num1 = a;
            var num2 = b;
            while (num1 != num2)
            {
                if (num1 > num2)
                    num1 -= num2;
                if (num1 < num2)
                    num2 -= num1;
            }
            // The product is formed as long so it cannot overflow before the division; with 4 and
            // 6 it is 24 / 2 = 12, and the quotient is then cast back to int.
            return (int)((long)a * b / num1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetOfNextFreeFilenameIdx(string filename)
        {
            // Given: $Q:\videothek\test-00.txt
            // Match $Q:\videothek\test-00
            // result is 00

            var r = new Regex(@"(\d+)(?!.*\d)"); // ?! is a negative lookahead, i.e. will try to match the next possible match
            // The lookahead makes the match the last run of digits in the whole string, e.g.
            // "rec12a3.ts" gives "3" and "test-00.txt" gives "00".
            var match = r.Match(filename);
            // A name with no digits gives 0; a digit run too long for int makes int.Parse throw.
            return match.Success ? int.Parse(match.ToString()) : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNextFreeFilename(string filename)
        {
            // Strips the last extension, "rec1.ts" becomes "rec1"; because [^.] also matches a
            // backslash, a dot in a folder name of an extensionless path cuts from that dot
            // onward.
            string searchString = new Regex(@"(\.[^.]+$)").Replace(filename, "");

            // The stem loses its last character and gets "3" when the full name has an even length
            // or "4" when it is odd, plus ".m2t": "rec1.ts" (7 characters) gives "rec4.m2t". The
            // stem must not be empty, or Substring gets a negative length.
            string tmpName = searchString.Substring(0, searchString.Length - 1) + ((filename.Length) % 2 == 0 ? "3" : "4") + ".m2t";
            Log.Write(Log.Level.Verbose, "Trying to aquire filename: {0}", tmpName);

            var j = 1;
            // While the candidate exists the last character is replaced by 2, 3, 4 and so on, e.g.
            // "rec2.m2t" then "rec3.m2t"; the name is only tested, not reserved.
            while (File.Exists(tmpName))
            {
                j++;
                tmpName = searchString.Substring(0, searchString.Length - 1) + Convert.ToString(j) + ".m2t";
                Log.Write(Log.Level.Verbose, "Filename alredy used, trying new name: {0}", tmpName);
            }

            return tmpName;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNextFreeFilename(string filename, int offset)
        {
            string searchString = new Regex(@"(\.[^.]+$)").Replace(filename, "");


            // A stem ending in '1' or '2' keeps its own trailing number, any other stem has offset
            // added to it.
            char filenameLastChar = searchString[searchString.Length - 1];
            // E.g. "rec1.ts" ends in '1', so idxPartFile is 1 and offset is ignored; "rec5.ts"
            // with offset 2 gives 7.
            int idxPartFile = filenameLastChar != '1' && filenameLastChar != '2' ? GetOfNextFreeFilenameIdx(filename) + offset : GetOfNextFreeFilenameIdx(filename);

            // Part numbers 1 and 2 jump two ahead (to 3 or 4), any other number one ahead; this is
            // the first j at which numbering starts skipping.
            int idxNextStart = idxPartFile == 1 || idxPartFile == 2 ? idxPartFile + 2 : idxPartFile + 1;
            // Same first candidate as the one-argument overload, e.g. "rec4.m2t" for "rec1.ts".
            string tmpName = searchString.Substring(0, searchString.Length - 1) + ((filename.Length) % 2 == 0 ? "3" : "4") + ".m2t";
            Log.Write(Log.Level.Verbose, "Trying to aquire filename: {0}", tmpName);

            var j = 1;
            while (File.Exists(tmpName))
            {
                j++;
                Log.Write(Log.Level.Verbose, "Part number: {0}, internal var part number: {1}, new idxNext: {2}", idxPartFile, j, idxNextStart);


                tmpName = searchString.Substring(0, searchString.Length - 1) + Convert.ToString(j) + ".m2t";
                Log.Write(Log.Level.Verbose, "Filename alredy used, trying new name: {0} (idx: {1})", tmpName, j);

                // For "rec1.ts" (idxNextStart 3) the names tried are rec4, rec2, rec3, then rec5,
                // rec7, rec9: once j reaches idxNextStart, j and idxNextStart both move forward so
                // each later pass lands on the next odd number.
                if (j == idxNextStart)
                {
                    j = idxNextStart;

                    // The last six characters are ".m2t" plus the two characters before it, so
                    // this holds when j has two digits starting with 1 (e.g. "10.m2t") or the
                    // stem's kept character is '1'; then j moves two instead of one.
                    if (tmpName.Substring(tmpName.Length - 6).StartsWith("1"))
                        j = j + 2;
                    else
                        j = j + 1;

                    idxNextStart = idxNextStart + 2;
                }
            }

            return tmpName;

        }


        /// <summary>
        /// is a file locked?
        /// </summary>
        /// <param name="filePath">file to check</param>
        /// <returns>yes/no</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFileLocked(string filePath)
        {
            Contract.Requires(File.Exists(filePath));

            FileStream stream;
            try
            {
                // Opening for read-write with no sharing fails while any other handle is open on
                // the file, which is what counts as locked here.
                using (stream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    stream.Close();
            }
            catch (Exception exc)
            {
                int hResult = Marshal.GetHRForException(exc);
                // Only the two sharing and lock violation results mean locked; other failures,
                // such as access denied on a read-only file, fall through to false.
                if (hResult == unchecked((int)0x80070020) || hResult == unchecked((int)0x80070021)) // sharing violation, lock viloation
                    return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DriveInfo[] GetDrives()
        {
            // DriveInfo.GetDrives also lists drives that are not ready, such as an empty optical
            // drive.
            var drives = DriveInfo.GetDrives();

            Contract.Assert(drives.Length > 0);

            return drives;
        }

        #region Process checks
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasAnotherProgramInstance()
        {
            var thisProcess = Process.GetCurrentProcess();
            var myProcessName = thisProcess.ProcessName;

            // Matches by process name only, so any process with the same executable name in any
            // session or user counts; only the own Id is left out.
            return Process.GetProcessesByName(myProcessName).Any(proc => proc.Id != thisProcess.Id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOtherSessionOpen()
        {
            var thisProcess = Process.GetCurrentProcess();
            var myProcessName = thisProcess.ProcessName;
            int sessionId = thisProcess.SessionId;

            // The own process shares this session and never counts; the result is true only when a
            // same-named process runs in another session.
            return Process.GetProcessesByName(myProcessName).Any(proc => proc.SessionId != sessionId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsServerVersionNewer(string localVersion, string serverVersion)
        {
            // Each dotted part is parsed as int, so a non-numeric part throws FormatException;
            // parts outside 0 to 99 are dropped before Take(4), which moves later parts one place
            // forward.
            int[] localVersionNumbers = localVersion.Split(new char[] { '.' }).Select(n => int.Parse(n)).Where(n => n >= 0 && n < 100).ToArray();
            int[] serverVersionNumbers = serverVersion.Split(new char[] { '.' }).Select(n => int.Parse(n)).Where(n => n >= 0 && n < 100).ToArray();

            var local = String.Join("",
                                    localVersionNumbers.Take(4).Select(
                                        n => (0).ToString() + ((n > 0) ? (int.Parse(n.ToString())).ToString("00") : "00")));

            var server = String.Join("",
                                     serverVersionNumbers.Take(4).Select(
                                         n => (0).ToString() + ((n > 0) ? (int.Parse(n.ToString())).ToString("00") : "00")));

            // Numbers with the same part count compare part by part; a version with more parts is
            // larger, so server "1.2.0" (1002000) counts as newer than local "1.2" (1002).
            long localInt = long.Parse(local);
            long serverInt = long.Parse(server);

            return serverInt > localInt;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogActiveProcess()
        {
            // Leaves out processes whose trimmed, upper-cased name contains the fixed marker, so
            // the match ignores case.
            var tempList = Process.GetProcesses().Where(a => !a.ProcessName.ToUpper().Trim().Contains("ION3REC"));

            // A Where result is never a List, so ToList runs and Count and the loop see the same
            // snapshot.
            var processes = tempList as List<Process> ?? tempList.ToList();

            Log.Write(Log.Level.Info, "Process Count: {0}", processes.Count());
            foreach (var proc in processes)
            {
                Log.Write(Log.Level.Info, "Process: {0}", proc.ProcessName);
            }
            Log.Write(Log.Level.Endless, "Process List complete");
        }
        #endregion

        #region List

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool MissingOutputFolder()
        {
            // Unset (null) settings are skipped and never reported.
            var outputFolders = new List<string>();

            // check If The Output Folder is present
            if (UserSetting.GetInstance().ExportOutputPath != null)
                outputFolders.Add(UserSetting.GetInstance().ExportOutputPath);
            if (UserSetting.GetInstance().ExportDvdOutputPath != null)
                outputFolders.Add(UserSetting.GetInstance().ExportDvdOutputPath);
            if (UserSetting.GetInstance().ExportM2tsOutputPath != null)
                outputFolders.Add(UserSetting.GetInstance().ExportM2tsOutputPath);

            // Distinct keeps one entry when several export kinds share a folder, so that folder
            // produces one warning box.
            outputFolders = outputFolders.Distinct<string>().ToList<string>();

            bool missingFolder = false;
            foreach (string strPath in outputFolders)
            {
                // The boxes only inform (OK is their one button): a folder that is not set or not there is missing.
                if (strPath == String.Empty && MessageBox.Show(GuiLabels.MainWindow_OutputFolderNotSet, GuiLabels.MainWindow_Title, MessageBoxButton.OK, MessageBoxImage.Warning) == MessageBoxResult.OK)
                    missingFolder = true;

                // The empty string is tested on its own because Directory.Exists("") is false;
                // without the second condition an unset folder would show two boxes.
                if (!Directory.Exists(strPath) && strPath != String.Empty)
                {
                    var result = MessageBox.Show(GuiLabels.MainWindow_OutputFolderIsMissing + ": " + strPath, GuiLabels.MainWindow_Title,
                                                 MessageBoxButton.OK, MessageBoxImage.Warning);
                    if (result == MessageBoxResult.OK)
                    {
                        missingFolder = true;
                    }
                }
            }

            // True when any configured folder is empty or missing; each problem first shows its
            // own modal box.
            return missingFolder;
        }

        /// <summary>
        /// test of two string lists are equal
        /// </summary>
        /// <typeparam name="T">get rid of boxing&conversion issues</typeparam>
        /// <param name="list1">First list to compare</param>
        /// <param name="list2">Second list to compare</param>
        /// <returns>true if the list are equal</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ListEquals<T>(IList<T> list1, IList<T> list2)
        {
            if (list1 == null)
                throw new ArgumentNullException("list1");
            if (list2 == null)
                throw new ArgumentNullException("list2");
            // The cheap Count test runs before SequenceEqual, which compares item by item in order
            // with default equality; e.g. {1,2} and {2,1} are not equal.
            return list1.Count == list2.Count && list1.SequenceEqual(list2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ListEqualsStringCollections(StringCollection list1, StringCollection list2)
        {
            // Two null collections are equal, one null against a non-null is not.
            if (ReferenceEquals(list1, null) && ReferenceEquals(list2, null))
                return true;

            if (ReferenceEquals(list1, null) || ReferenceEquals(list2, null))
                return false;

            if (list1.Count != list2.Count)
                return false;

            for (int i = 0; i < list1.Count; i++)
            {
                // Ordinal, case-sensitive string equality in position order; null items equal each
                // other.
                if (list1[i] != list2[i])
                    return false;
            }

            return true;
        }
        #endregion
        #endregion

        #region Disk usage
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetFreeSpace(string folder)
        {
            var qFreeBytesAvailable = 0L;
            var qTotalBytes = 0L;
            var qTotalNumberOfFreeBytes = 0L;

            // The first value GetDiskFreeSpaceEx fills is the free space available to the calling
            // user, which quotas can make smaller than the total free bytes.
            var result = UnsafeMethods.GetDiskFreeSpaceEx(folder,
                      ref qFreeBytesAvailable,
                      ref qTotalBytes,
                      ref qTotalNumberOfFreeBytes);

            return qFreeBytesAvailable;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> CheckExportFileName(string name, ExportType exportType)
        {
            // Warnings are numbered from 1 in the order the checks run, e.g. "1: ...", "2: ...";
            // an empty list means no check objected.
            var messages = new List<string>();
            var warnMessageCounter = 1;

            if (name.Length < 4)
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_TooShort);
            }

            if (name.Length > UserSetting.GetInstance().MaxExportFilenameLength)
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_TooLong + string.Format(" (max:{0})", UserSetting.GetInstance().MaxExportFilenameLength));
            }

            // Flags names that start with digits or spaces, then have a letter and end in a digit,
            // e.g. "12 Show 3"; "Show 3" does not match because it starts with a letter.
            if ((new Regex(@"^[\d\s]+[a-zA-Z].*\d$")).IsMatch(name))
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_TooCommon);
            }

            // DISK  <= 80
            // DEVICE <= 100
            if ((exportType == ExportType.HDDISK || exportType == ExportType.M2TS) && name.Length > 80)
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_Chopped);
            }
            // DEVICE names warn above 100 characters, HDDISK and M2TS above 80; other types only
            // meet the general MaxExportFilenameLength limit.
            if (exportType == ExportType.DEVICE && name.Length > 100)
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_Chopped);
            }

            // The default set also forbids '-' and space; it applies to NONE, HDDISK, DVDDISK and
            // TS.
            string illegalChars = "";
			switch(exportType)
			{
				case ExportType.DEVICE:
				case ExportType.DEVICETECHNIPORT:
				case ExportType.RECODE:
				case ExportType.M2TS:
				case ExportType.MPEGELEMENT:
				case ExportType.MPEGPS:
				case ExportType.REWRITE:
					illegalChars = @"()!#+~%<>*?\|/"":,.;%&";
					break;
				default:
					illegalChars = @"()!#+~%<>*?\|/"":,.;%&- ";
					break;
			}
			
			char[] illegalCharArray = illegalChars.ToCharArray();
			// One message per forbidden character present, however often it occurs in the name.
			foreach (char ch in illegalCharArray)
            {
                if (name.Contains(ch))
                {
                    messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_IllegalChars + " '" + ch + "'");
                }
            }

            return messages;
        }

        /// <summary>
        /// Runs only the length and number-pattern checks, with no type-specific length limits or
        /// forbidden characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> CheckExportFileName(string name)
        {
            var messages = new List<string>();
            var warnMessageCounter = 1;

            if (name.Length < 4)
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_TooShort);
            }

            if (name.Length > UserSetting.GetInstance().MaxExportFilenameLength)
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_TooLong + String.Format(" (max:{0})", UserSetting.GetInstance().MaxExportFilenameLength));
            }

            if ((new Regex(@"^[\d\s]+[a-zA-Z].*\d$")).IsMatch(name))
            {
                messages.Add((warnMessageCounter++) + ": " + GuiLabels.CheckExportFileName_TooCommon);
            }

            return messages;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] EncodeStringToByte(string source, TextEncoding conding)
        {
            // The enum value is passed as a code page number to Encoding.GetEncoding, e.g. UTF_8 =
            // 65001.
            byte[] bytes = Encoding.GetEncoding((int)conding).GetBytes(source);
            return bytes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecodeByteToString(byte[] source, TextEncoding conding)
        {
            String message = Encoding.GetEncoding((int)conding).GetString(source);
            return message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecodeByteToString(byte[] source)
        {
            // Same UTF-8 decoding as EncodeInUTF8.
            return EncodeInUTF8(source);
        }

        /// <summary>
        /// Keeps only printable ASCII 0x20 to 0x7E, so tabs, line breaks and non-ASCII letters go:
        /// "Grüße" becomes "Gre".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CleanInputString(string strIn)
        {
            // replace all control charactes outside the range
            return Regex.Replace(strIn, @"[^\x20-\x7e]", string.Empty);
        }

        /// <summary>
        /// Keeps letters, digits, backslash and hyphen; the A-z range also spans the characters
        /// between Z and a, so [ ] ^ _ and the backquote stay too, while spaces and dots go: "my
        /// file.ts" becomes "myfilets".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CleanFileNameString(string strIn)
        {
            // replace all control charactes outside the range
            return Regex.Replace(strIn, @"[^A-z0-9\\-]", string.Empty);
        }
        /// <summary>
        /// search a pattern in a byte strem
        /// </summary>
        /// <param name="pattern">the pattern to search for</param>
        /// <param name="bytes">the stream to search in</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetFirstPatternMatches(byte[] pattern, byte[] bytes)
        {
            // Exact search with no wildcard byte.
            return GetFirstPatternMatches(pattern, bytes, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetFirstPatternMatches(byte[] pattern, byte[] bytes, bool use0xFF)
        {
            // Empty or null input gives -1 before any comparison, the same as not found.
            if (bytes == null || bytes.Length == 0)
                return -1;
            if (pattern == null || pattern.Length == 0)
                return -1;

            // quick check, if mem is identical
            if (pattern.SequenceEqual(bytes))
                return 0;

            // Scans each start position in bytes and returns the first full match.
            for (int i = 0; i < bytes.Length; i++)
            {
                // With use0xFF a 0xFF in the searched bytes (not in the pattern) matches any
                // pattern byte, e.g. pattern {1,2} matches {0xFF,2} at 0.
                if (pattern[0] == bytes[i] || (use0xFF && bytes[i] == 0xFF))
                {
                    bool matchAll = true;

                    for (int j = 1; j < pattern.Length; j++)
                    {
                        // Running past the end returns -1 at once: any later start would run past
                        // the end too, so no match can follow.
                        if (bytes.Length <= i + j)
                            return -1;

                        if (use0xFF && bytes[i + j] == 0xFF)
                            continue;

                        if (pattern[j] != bytes[i + j])
                        {
                            matchAll = false;
                            break;
                        }
                    }

                    // A one-byte pattern skips the inner loop and matches at the first equal byte,
                    // e.g. {7} in {1,7,7} gives 1.
                    if (matchAll)
                        return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// count the pattern hits in byte stream (overlapping not allowed)
        /// </summary>
        /// <param name="pattern">the pattern  - searching for</param>
        /// <param name="bytes">the stream to search in</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CountPatternMatches(byte[] pattern, byte[] bytes)
        {
            return CountPatternMatches(pattern, bytes, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CountPatternMatches(byte[] pattern, byte[] bytes, bool use0xFF)
        {
            // Empty or null input gives -1, which callers can tell apart from 0 for no hits.
            if (bytes == null || bytes.Length == 0)
                return -1;
            if (pattern == null || pattern.Length == 0)
                return -1;

            int count = 0;
            // quick check for identity
            if (pattern.SequenceEqual(bytes))
                return ++count;

            for (int i = 0; i < bytes.Length; i++)
            {
                if (pattern[0] == bytes[i] || (use0xFF && bytes[i] == 0xFF))
                {
                    bool matchAll = true;

                    for (int j = 1; j < pattern.Length; j++)
                    {
                        // A candidate that runs past the end stops the count and returns the hits
                        // found so far.
                        if (bytes.Length <= i + j)
                            return count;

                        if (use0xFF && bytes[i + j] == 0xFF)
                            continue;

                        if (pattern[j] != bytes[i + j])
                        {
                            matchAll = false;
                            break;
                        }
                    }

                    if (matchAll)
                    {
                        count++;
                        // Jumps past the whole match so hits cannot overlap: pattern {A,A} in
                        // {A,A,A} counts 1, and the search resumes at index 2.
                        i += pattern.Length - 1;
                    }
                }
            }
            return count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] EncryptArray(string key, byte[] array)
        {
            // The SHA-1 of the UTF-8 key gives 20 bytes, of which the first 16 form the key
            // material.
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            byte[] keyBytes = new byte[16];
            byte[] hash = sha1.ComputeHash(StringToByteArray(key));
            Array.Copy(hash, 0, keyBytes, 0, 16);


            //set the secret key for the tripleDES algorithm
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            // With no padding the input length must be a multiple of the 8-byte block, or
            // TransformFinalBlock throws CryptographicException.
            tdes.Padding = PaddingMode.None;

            // The 24-byte key is laid out as bytes 0-15 followed by bytes 0-7 again, i.e. first
            // part, second part, first part.
            byte[] tdesKey = new byte[24];
            keyBytes.CopyTo(tdesKey, 0);
            Array.Copy(keyBytes, 0, tdesKey, 16, 8);
            tdes.Key = tdesKey;

            //mode of operation. there are other 4 modes. 
            //We choose ECB(Electronic code Book)

            tdes.Mode = CipherMode.ECB;

            //create a tdes encryption object
            ICryptoTransform cryptoTransform = tdes.CreateEncryptor();

            // In ECB mode each 8-byte block is encrypted on its own, so equal input blocks give
            // equal output blocks.
            return cryptoTransform.TransformFinalBlock(array, 0, array.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ProcessStartUrl(string url)
        {
            // The request is sent only for its effect; the status text is logged and the body is
            // never read.
            var request = (HttpWebRequest)WebRequest.Create(url);

            // A redirect answer is taken as the response itself and not followed.
            request.AllowAutoRedirect = false;

            request.Timeout = MyAppConfig.GetInstance().WebRequestTimeoutMsec;
            request.ReadWriteTimeout = MyAppConfig.GetInstance().WebRequestTimeoutMsec;

            // A proxy config file present on disk selects GetProxy, otherwise the default proxy.
            if (File.Exists(UserSetting.GetInstance().ProxyConfigFile))
                request.Proxy = GetProxy();
            else
                request.Proxy = WebRequest.DefaultWebProxy;

            Log.Write(Log.Level.Info, "ProcessStartUrl func-> ({0})", url);

            // GetResponse throws WebException for error status codes and timeouts, which reaches
            // the caller.
            using (var resp = (HttpWebResponse)request.GetResponse())
            {
                Log.Write(Log.Level.Info, "!!!StaticContent:ProcessStartUrl StatusDescription func->{0}", resp.StatusDescription);
            }

            request.Abort();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetHelpLink(string pageName, string langCode)
        {
            // E.g. langCode "en" and page "start" give HelpLink + "en/start.htm"; an empty or null
            // langCode leaves out the language folder.
            return UserSetting.GetInstance().HelpLink + (!string.IsNullOrEmpty(langCode) ? langCode + "/" : "") + pageName + ".htm";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDirectlink(int pageId)
        {
            // The query is appended with no separator, so DirectUrl must already end where a
            // parameter can follow.
            return UserSetting.GetInstance().DirectUrl + String.Format("ip=1&p={0}", pageId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDirectlink(bool isDownloadLink, int downloadId)
        {
            // Builds the download query with downloadId in id1 after DirectDownloadUrl.
            return UserSetting.GetInstance().DirectDownloadUrl + String.Format("ip=1&id1={0}&mgd=d&mgp=0", downloadId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long DirSize(DirectoryInfo d)
        {
            long size = 0;

            // GetFiles runs outside the try, so a failure to list this folder's own files reaches
            // the caller unchanged.
            var fis = d.GetFiles();
            try
            {
                for (var i = 0; i < fis.Length; i++)
                    size += fis[i].Length;

                var dis = d.GetDirectories();
                for (var i = 0; i < dis.Length; i++)
                    size += DirSize(dis[i]);
            }
            catch (Exception exc)
            {
                // On that one HRESULT the current user is given full control of the folder; the
                // size summed before the error is returned and the folder is not scanned again.
                // Every other error is rethrown.
                if (Marshal.GetHRForException(exc) == -2147467261)
                    UnlockFolderPermission(d.FullName);
                else
                    throw;
            }

            return size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckFolderSetting()
        {
            // Unset (null) paths are skipped; the first folder that is missing or not writable
            // stops the check with false and the same log line.
            if (UserSetting.GetInstance().ExportM2tsOutputPath != null &&
                (!Directory.Exists(UserSetting.GetInstance().ExportM2tsOutputPath) ||
                 !DirectoryHasWritePermission(UserSetting.GetInstance().ExportM2tsOutputPath)))
            {
                Log.Write(Log.Level.Error, "Folder not correct");
                return false;
            }

            if (UserSetting.GetInstance().ExportOutputPath != null &&
                (!Directory.Exists(UserSetting.GetInstance().ExportOutputPath) ||
                 !DirectoryHasWritePermission(UserSetting.GetInstance().ExportOutputPath)))
            {
                Log.Write(Log.Level.Error, "Folder not correct");
                return false;
            }

            if (UserSetting.GetInstance().ExportDvdOutputPath != null &&
                (!Directory.Exists(UserSetting.GetInstance().ExportDvdOutputPath) ||
                 !DirectoryHasWritePermission(UserSetting.GetInstance().ExportDvdOutputPath)))
            {
                Log.Write(Log.Level.Error, "Folder not correct");
                return false;
            }

            if (UserSetting.GetInstance().RecodeOutputPath != null &&
                (!Directory.Exists(UserSetting.GetInstance().RecodeOutputPath) ||
                 !DirectoryHasWritePermission(UserSetting.GetInstance().RecodeOutputPath)))
            {
                Log.Write(Log.Level.Error, "Folder not correct");
                return false;
            }

            // The three MPG paths get only the write probe, which also fails when the folder does
            // not exist because the probe file cannot be created.
            if (UserSetting.GetInstance().ExportMpgDoubleOutputPath != null && !DirectoryHasWritePermission(UserSetting.GetInstance().ExportMpgDoubleOutputPath))
            {
                Log.Write(Log.Level.Error, "Folder not correct");
                return false;
            }
            if (UserSetting.GetInstance().ExportMpgElementaryOutputPath != null && !DirectoryHasWritePermission(UserSetting.GetInstance().ExportMpgElementaryOutputPath))
            {
                Log.Write(Log.Level.Error, "Folder not correct");
                return false;
            }
            if (UserSetting.GetInstance().ExportMpgProgramOutputPath != null && !DirectoryHasWritePermission(UserSetting.GetInstance().ExportMpgProgramOutputPath))
            {
                Log.Write(Log.Level.Error, "Folder not correct");
                return false;
            }

            return true;
        }

        #region IP & Web-clients
        /// <summary>
        /// http://stackoverflow.com/questions/18763360/extract-domain-name-from-url-in-c-sharp
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractDomainNameFromURL(string Url)
        {
            if (!Url.Contains("://"))
                Url = "http://" + Url;
            var u = new Uri(Url);

            return u.Host;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IWebProxy GetProxy()
        {
            // The system proxy is used when the file is missing or yields no accepted entry.
            var proxy = WebRequest.GetSystemWebProxy();
            if (File.Exists(UserSetting.GetInstance().ProxyConfigFile))
            {
                // Only the first line is read, trimmed and split on commas; a file with no lines
                // makes the [0] index throw.
                string content = File.ReadAllLines(UserSetting.GetInstance().ProxyConfigFile)[0].Trim();
                string[] addresses = content.Split(',');

                if (!Process64Bit())
                {
                    foreach (var address in addresses)
                        if (address != "127.0.0.1")
                            proxy = new WebProxy(address);
                }
                else
                {
                    // The 64-bit branch also skips empty entries, such as the one after a trailing
                    // comma.
                    foreach (var address in addresses)
                        if (address != "127.0.0.1" && address != "")
                        {
                            proxy = new WebProxy(address);
                        }
                }
            }

            return proxy;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAppInstallPath()
        {
            try
            {
                // Lets see if we have the application path in the Application settings.
                var exePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

                // GetDirectoryName on a path ending in a separator only drops that separator,
                // giving the exe folder plus "\common\bin".
                var crystalPath = Path.GetDirectoryName(exePath + "\\common\\bin\\");

                // If this doesn't look like a valid path then we may have the
                // path in our settings file.
                if (exePath == null || !Directory.Exists(crystalPath))
                    exePath = MyAppConfig.GetInstance().ApplicationPath;

                // We couldn't find the path in settings so let see if we can glean
                // it from the CurrentDomain state. This doesn't work when the application 
                // is loaded by another application.
                if (!Directory.Exists(crystalPath))
                {
                    // crystalPath is not recomputed after exePath changes, so this repeats the
                    // earlier test: when the folder is missing, the settings value is replaced by
                    // the base directory.
                    exePath = AppDomain.CurrentDomain.BaseDirectory;
                }

                return exePath;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged before falling back to the base directory.
                Log.Write(Log.Level.Error, "Unexpected error in 'GetApplicationPath': {0}", ex.StackTrace);

                // Some string processing earlier failed so return sensible default.
                // The result of this will likely cause an error on first use so it 
                // cannot fail silently.
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        #region Memory & Cache
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetFolderSize(string folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            // calc the file space used (this is MUCH faster (~ 2 Hours > 30 secs) than the DirSize directory traverse, but this only gets the actually file size not the required disk space depending on the cluster size)
            string driveName = folder.Substring(0, 1);

            // calc the store space needed on disk (regarding the hdd cluster size)
            long clusterSize = GetClusterSizeOfDisk(driveName);
            // Only the first character of folder is taken as the drive letter; each file is
            // rounded up to whole clusters, e.g. a 5000-byte file on 4096-byte clusters counts
            // 8192.
            long filesSizeSum = GetFolderSizeRecursive(folder, clusterSize);

            return filesSizeSum;
        }
       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRamInfo()
        {
            // ComputerInfo reports bytes; each value is divided by 1048576 as double, so
            // fractional MB are printed in the current culture's format.
            var ci = new ComputerInfo();

            var sBuilder = new StringBuilder();
            sBuilder.AppendLine("---------- RAM ----------");
            sBuilder.AppendLine("Physical Memory:");
            sBuilder.AppendLine("    Installed: " + (double)ci.TotalPhysicalMemory / (1024 * 1024)+ " MB");
            sBuilder.AppendLine("    Free: " + (double)ci.AvailablePhysicalMemory / (1024 * 1024) + " MB");
            sBuilder.AppendLine("    Used: " + (double)(ci.TotalPhysicalMemory-ci.AvailablePhysicalMemory)/ (1024 * 1024) + " MB");
            sBuilder.AppendLine("Virtual Memory:");
            sBuilder.AppendLine("    Installed: " + (double)ci.TotalVirtualMemory/ (1024 * 1024)+ " MB");
            sBuilder.AppendLine("    Free: " + (double)ci.AvailableVirtualMemory/ (1024 * 1024)+ " MB");
            sBuilder.AppendLine("    Used: " + (double)(ci.TotalVirtualMemory - ci.AvailableVirtualMemory)/ (1024 * 1024)+ " MB");

            return sBuilder.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetAvailableRAM()
        {
            if (_ramCounter == null)
                _ramCounter = new PerformanceCounter("Memory", "Available MBytes");

            // The counter reports whole MB as float; the cast cuts off any fraction.
            return (Int64)_ramCounter.NextValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetTotalRAM()
        {
            // Read once and cached in MB, e.g. 17179869184 bytes gives 16384.
            if (_ramTotalMB == 0)
                _ramTotalMB = (long)((new ComputerInfo().TotalPhysicalMemory)/(1024*1024));

            return _ramTotalMB;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetClusterSizeOfDisk(string diskRoot)
        {
            // Expects a bare drive letter such as "C", which becomes "C:\" for the query.
            Contract.Requires(diskRoot.Length >= 1);

            if (_diskClusterSize == null)
                _diskClusterSize = new Dictionary<string, long>();

            // Cached by the exact string, so "C" and "c" are read and stored separately.
            if (_diskClusterSize.ContainsKey(diskRoot))
                return _diskClusterSize[diskRoot];

            uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
            UnsafeMethods.GetDiskFreeSpace(diskRoot + ":\\", out sectorsPerCluster, out bytesPerSector, out freeClusters, out totalClusters);
            // Bytes per cluster, e.g. 8 sectors of 512 bytes gives 4096.
            var clusterSize = (long)sectorsPerCluster * bytesPerSector;

            _diskClusterSize[diskRoot] = clusterSize;
            return clusterSize;
        }

        /// <summary>
        /// database queries are not cached, so we need to cache the ram page size,
        /// otherwise the gui will block each time we check the ram.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long RamPageSize()
        {
            // Holds the total physical memory in bytes, read once; 0 means not yet read.
            if (_ramPageSize == 0)
                _ramPageSize = (long)new ComputerInfo().TotalPhysicalMemory;
            return _ramPageSize;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetOwnMemoryUsage()
        {
            var proc = Process.GetCurrentProcess();
            // Refresh drops the values Process cached earlier, so the private bytes are current.
            proc.Refresh();
            return proc.PrivateMemorySize64;
        }
        #endregion

        #region Strings/encoding

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ConvertToUTF8(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StringCleanup(string str)
        {
            // Lower-casing uses the current culture.
            return str.Trim().ToLower();
        }
        #endregion

        #region Process start with parameters
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Process StartProcess(string filename, string args, bool waitForEnd, bool minimize, bool hide)
        {
            var startInfo = new ProcessStartInfo(filename, args);
            // hide takes precedence over minimize; with neither set the start info keeps its
            // defaults.
            if (hide)
            {
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;
                // Redirecting standard input needs UseShellExecute off; the caller can write to
                // the returned process's StandardInput.
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = true;
            }
            else if (minimize)
            {
                // Minimizing goes through the shell, so the window opens minimized.
                startInfo.CreateNoWindow = false;
                startInfo.UseShellExecute = true;
                startInfo.WindowStyle = ProcessWindowStyle.Minimized;
            }

            var process = Process.Start(startInfo);

            if (waitForEnd)
            {
                // Blocks until exit; a non-zero exit code is turned into ApplicationException with
                // the file and arguments.
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new ApplicationException(String.Format("Process ({0})for Input File ({1}) did not finish Successfully!", filename, args));
            }
            else if (hide)
            {
                // The window wait runs on its own thread so the caller is not held up while the
                // process creates its window.
                var t = new Thread(Util.BringProcessToForgroundByThread);
                t.Start(process);
            }
            return process;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BringProcessToForgroundByThread(object p)
        {
            if (p is Process)
                Util.BringProcessToForground((Process)p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BringProcessToForground(Process p)
        {
            int iTick = 0;

            // Polls every 15 ms while iTick stays below 200, i.e. at most 14 sleeps, about 210 ms,
            // stopping early when a window appears or the process exits.
            while (p != null && p.MainWindowHandle == IntPtr.Zero && !p.HasExited && iTick < 200)
            {
                Thread.Sleep(15);
                iTick += 15;
            }

            // A process that exited, has no window yet or never makes one leaves the handle zero
            // and nothing is changed.
            var hWnd = p != null ? p.MainWindowHandle : IntPtr.Zero;
            if (hWnd == IntPtr.Zero)
            {
                return;
            }

            // A minimized window is restored before activation.
            if (IsIconic(hWnd)) ShowWindowAsync(hWnd, SW_RESTORE);
            SetForegroundWindow(hWnd);
        }
        #endregion
        #region Ping test
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPublicIP(ServerType server)
        {
            string publicIp = "";
            WebClient wc = new WebClient();
            try
            {
                // The server kind picks which configured check URL is fetched; the body comes back
                // as the raw string with no trimming, and a kind outside the three returns "".
                switch (server)
                {
                    case ServerType.MainServer:
                        publicIp = wc.DownloadString(UserSetting.GetInstance().PublicIpCheckMain);
                        break;

                    case ServerType.BackUpServer:
                        publicIp = wc.DownloadString(UserSetting.GetInstance().PublicIpCheckBackup);
                        break;

                    case ServerType.TestServer:
                        publicIp = wc.DownloadString(UserSetting.GetInstance().PublicIpCheckTest);
                        break;
                }
            }
            catch (Exception exc)
            {
                Log.Write(Log.Level.Chatty, "GetPublicIP. Exception: {0}", exc.Message);
                // Every failure, network or configuration, ends as "" after a log line.
                return "";
            }
            return publicIp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPublicIpHttps(ServerType server)
        {
            string strIp = "";
            try
            {
                // The three branches differ only in the configured URL, and the main one also sets
                // ReadWriteTimeout.
                switch (server)
                {
                    case ServerType.MainServer:
                        {
                            var site = UserSetting.GetInstance().PublicIpCheckMainHttps;
                            var request = (HttpWebRequest)WebRequest.Create(site);
                            // Set some reasonable limits on resources used by this request
                            request.MaximumAutomaticRedirections = 3;
                            request.Timeout = MyAppConfig.GetInstance().WebRequestTimeoutMsec;
                            request.ReadWriteTimeout = MyAppConfig.GetInstance().WebRequestTimeoutMsec;
                            // Set credentials to use for this request.
                            request.Credentials = CredentialCache.DefaultCredentials;
                            // Get the response
                            var response = (HttpWebResponse)request.GetResponse();
                            // Check the content type returned
                            if (response.ContentType.ToLower(CultureInfo.InvariantCulture).StartsWith("text/"))
                            {
                                // Open the response stream
                                var whole = new MemoryStream();
                                // The body is read in 256-byte chunks into a MemoryStream until
                                // Read returns 0.
                                byte[] buffer = new byte[0x100];
                                using (var responseStream = response.GetResponseStream())
                                {
                                    int read;
                                    do
                                    {
                                        read = responseStream.Read(buffer, 0, buffer.Length);
                                        whole.Write(buffer, 0, read);
                                    } while (read > 0);
                                }
                                // GetBuffer may hold more than was written, so Length bounds the
                                // decode; ASCII turns any non-ASCII byte into '?'. A non-text
                                // content type returns "".
                                strIp = Encoding.ASCII.GetString(whole.GetBuffer(), 0, (int)whole.Length);
                            }
                            // Close the response
                            response.Close();
                            return strIp;
                        }
                    case ServerType.BackUpServer:
                        {
                            var site = UserSetting.GetInstance().PublicIpCheckBackupHttps;
                            var request = (HttpWebRequest)WebRequest.Create(site);
                            // Set some reasonable limits on resources used by this request
                            request.MaximumAutomaticRedirections = 3;
                            request.Timeout = MyAppConfig.GetInstance().WebRequestTimeoutMsec;
                            // Set credentials to use for this request.
                            request.Credentials = CredentialCache.DefaultCredentials;
                            // Get the response
                            var response = (HttpWebResponse)request.GetResponse();
                            // Check the content type returned
                            if (response.ContentType.ToLower(CultureInfo.InvariantCulture).StartsWith("text/"))
                            {
                                // Open the response stream
                                var whole = new MemoryStream();
                                byte[] buffer = new byte[0x100];
                                using (var responseStream = response.GetResponseStream())
                                {
                                    int read;
                                    do
                                    {
                                        read = responseStream.Read(buffer, 0, buffer.Length);
                                        whole.Write(buffer, 0, read);
                                    } while (read > 0);
                                }
                                strIp = Encoding.ASCII.GetString(whole.GetBuffer(), 0, (int)whole.Length);
                            }
                            // Close the response
                            response.Close();
                            return strIp;
                        }

                    case ServerType.TestServer:
                        {
                            var site = UserSetting.GetInstance().PublicIpCheckTestHttps;
                            var request = (HttpWebRequest)WebRequest.Create(site);
                            // Set some reasonable limits on resources used by this request
                            request.MaximumAutomaticRedirections = 3;
                            request.Timeout = MyAppConfig.GetInstance().WebRequestTimeoutMsec;
                            // Set credentials to use for this request.
                            request.Credentials = CredentialCache.DefaultCredentials;
                            // Get the response
                            var response = (HttpWebResponse)request.GetResponse();
                            // Check the content type returned
                            if (response.ContentType.ToLower(CultureInfo.InvariantCulture).StartsWith("text/"))
                            {
                                // Open the response stream
                                var whole = new MemoryStream();
                                byte[] buffer = new byte[0x100];
                                using (var responseStream = response.GetResponseStream())
                                {
                                    int read;
                                    do
                                    {
                                        read = responseStream.Read(buffer, 0, buffer.Length);
                                        whole.Write(buffer, 0, read);
                                    } while (read > 0);
                                }
                                strIp = Encoding.ASCII.GetString(whole.GetBuffer(), 0, (int)whole.Length);
                            }
                            // Close the response
                            response.Close();
                            return strIp;
                        }
                }
            }
            catch (Exception exc)
            {
                Log.Write(Log.Level.Chatty, "GetPublicIP. Exception: {0}", exc.Message);
                return "";
            }
            // Reached only for a server value outside the three cases.
            return strIp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetInternetPing()
        {
            Ping ping = new Ping();
            int ms;
            try
            {
                // The host comes from the main content server URL; a timeout or error inside the
                // try gives -1.
                string host = Util.ExtractDomainNameFromURL(UserSetting.GetInstance().ContentServerMain);
                // A timeout or an unreachable host gives -1, as an exception does.
                PingReply reply = ping.Send(host, MyAppConfig.GetInstance().PingTimeoutMsec);
                ms = reply.Status == IPStatus.Success ? (int)reply.RoundtripTime : -1;
                Log.Write(Log.Level.Chatty, "Ping ms: {0}", ms);
                return ms;
            }
            catch (Exception exc)
            {
                Log.Write(Log.Level.Chatty, "GetInternetPing. Exception: {0}", exc.Message);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConnectionAvailable(string strServer)
        {
            var result = new SortedList();
            try
            {
                // Only name resolution is tested, no connection is opened; the SortedList keyed by
                // address text drops duplicates, and any resolved address gives true.
                var hostAddresses = Dns.GetHostAddresses(strServer);
                foreach (var ip in hostAddresses)
                    result[ip.ToString()] = ip;
                return result.Count > 0;
            }
            catch (Exception exc)
            {
                Log.Write(Log.Level.Chatty, "ConnectionAvailable. Exception: {0}", exc.Message);
                return false;
            }

        }
        #endregion
        #region FilePathNameComposition
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RemoveInvalidFileNameChars(string fileName)
        {
            // ReSharper disable CoVariantArrayConversion
            foreach (char c in Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars()))
            // ReSharper restore CoVariantArrayConversion
            {
                // Every occurrence of each invalid file-name or path character is removed, e.g.
                // "a:b?.ts" becomes "ab.ts".
                fileName = fileName.Replace(c.ToString(), String.Empty);
            }
            return fileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteDirectory(string dir)
        {
            if (dir == null)
                throw new ArgumentNullException("dir");

            // Children are emptied and removed first, so each folder is empty when its own delete
            // runs.
            foreach (var d in Directory.EnumerateDirectories(dir))
            {
                DeleteDirectory(d);
            }
            var files = Directory.EnumerateFiles(dir);

            foreach (var file in files)
            {
                try
                {
                    var fi = new FileInfo(file);

                    // Read-only is cleared first because a read-only file cannot be deleted.
                    if (fi.Attributes.HasFlag(FileAttributes.ReadOnly))
                        fi.Attributes &= ~FileAttributes.ReadOnly;

                    // Deleted permanently, not to the recycle bin; OnlyErrorDialogs can still show
                    // a dialog when the delete fails.
                    FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.DeletePermanently);
                }
                catch (Exception)
                {
                    // fallback to kernel method
                    if (!UnsafeMethods.DeleteFile(file))
                        throw new ANavigationException(-2428, "Unable to delete folder-file", file);
                }
            }

            try
            {
                // Renci delete did not delet empty dirs in root dir properly, so we use MS
                FileSystem.DeleteDirectory(dir, UIOption.OnlyErrorDialogs, RecycleOption.DeletePermanently);
            }
            catch (Exception e)
            {
                // Any folder delete failure is wrapped with the folder path, the original
                // exception kept as inner.
                throw new ANavigationException(-2429, String.Format("Unable to delete folder \"{0}\"", dir), e);
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RecursiveDelete(string dir, bool recursive)
        {

            if (dir == null)
                throw new ArgumentNullException("dir");

            // With recursive false, subfolders are not walked and their files are not handled
            // here.
            if (recursive)
            {
                foreach (var d in Directory.EnumerateDirectories(dir))
                {
                    RecursiveDelete(d, true);
                }
            }

            var files = Directory.EnumerateFiles(dir);

            foreach (var file in files)
            {
                try
                {
                    var fi = new FileInfo(file);

                    if (fi.Attributes.HasFlag(FileAttributes.ReadOnly))
                        fi.Attributes &= ~FileAttributes.ReadOnly;

                    // ThrowException turns a user cancel in the dialog into an exception, which
                    // the catch below answers with the kernel delete.
                    FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.DeletePermanently, UICancelOption.ThrowException);
                }
                catch (Exception)
                {
                    // fallback to kernel method
                    if (!UnsafeMethods.DeleteFile(file))
                        throw new ANavigationException(-2429, "Unable to delete folder-file", file);
                }
            }

            if (recursive)
            {
                // for the safety we redo the dir loop here as after the delete command above removes dirs which are contained inside other dirs
                foreach (var d in Directory.EnumerateDirectories(dir))
                {
                    RecursiveDelete(d, true);
                }
            }

            try
            {
                // A final failure is wrapped with the folder path; the method returns true or
                // throws.
                FileSystem.DeleteDirectory(dir, UIOption.OnlyErrorDialogs, RecycleOption.DeletePermanently, UICancelOption.ThrowException);
            }
            catch (Exception e)
            {
                throw new ANavigationException(-2429, String.Format("Unable to delete folder \"{0}\"", dir), e);
            }
            return true;
        }

        #endregion

        #region Access denied problem

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetVolumeSerial(string strDriveLetter)
        {
            //WBEM_S_NO_ERROR = 0
            //WBEM_S_SAME = 0
            //WBEM_S_FALSE = 1
            //WBEM_S_ALREADY_EXISTS = &H40001
            //WBEM_S_RESET_TO_DEFAULT = &H40002
            //WBEM_S_DIFFERENT = &H40003
            //WBEM_S_TIMEDOUT = &H40004
            //WBEM_S_NO_MORE_DATA = &H40005
            //WBEM_S_OPERATION_CANCELLED = &H40006
            //WBEM_S_PENDING = &H40007
            //WBEM_S_DUPLICATE_OBJECTS = &H40008
            //WBEM_S_ACCESS_DENIED = &H40009
            //WBEM_S_PARTIAL_RESULTS = &H40010
            //WBEM_S_SOURCE_NOT_AVAILABLE = &H40017

            if (strDriveLetter.Length > 1)
                strDriveLetter = strDriveLetter[0].ToString();


            // Get the disk
            try
            {
                // Only the first character is used as drive id, e.g. "C:\data" queries deviceid
                // "C:"; the serial arrives as hex text and is parsed base 16.
                var disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + strDriveLetter + @":""");
                disk.Get();

                // Write the volume serial number (this is what we want to check)
                return Convert.ToUInt32(disk["VolumeSerialNumber"].ToString(), 16);
            }
            catch (Exception)
            {
                // 0 stands for any failure, so a caller cannot tell it from a serial that is 0.
                Log.Write(Log.Level.Info, "Exception in HddInfo.GetVolumeSerial");
                return 0;
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPcID()
        {
            // Cached after the first success; a null result is not cached, so the next call
            // queries again.
            if (_pcId != null)
                return _pcId;

            // combination of HDD SerialNr & ProcessorId
            var searcher = new ManagementObjectSearcher(@"Select SerialNumber from Win32_DiskDrive");

            // Only the first disk drive and the first processor that WMI returns are used.
            var drives = searcher.Get();

            ManagementObject driveInfo = null;
            foreach (var drive in drives)
            {
                driveInfo = (ManagementObject)drive;
                break;
            }

            if (driveInfo == null)
                return null;

            var hddSerialNr = driveInfo.GetPropertyValue("SerialNumber").ToString();

            searcher = new ManagementObjectSearcher(@"Select ProcessorId from Win32_Processor");

            var processors = searcher.Get();

            ManagementObject processorInfo = null;
            foreach (var proc in processors)
            {
                processorInfo = (ManagementObject)proc;
                break;
            }

            if (processorInfo == null)
                return null;

            var processorId = processorInfo.GetPropertyValue("ProcessorId").ToString();

            // The CRC-32 is written in decimal and reversed, e.g. 1234567890 becomes "0987654321".
            _pcId = new string(GetStringCRC32(hddSerialNr + processorId).ToString(CultureInfo.InvariantCulture).ToCharArray().Reverse().ToArray());

            return _pcId;
        }

        /// <summary>
        /// http://www.pcreview.co.uk/forums/checksum-crc-32-of-a-string-t2081186.html
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetStringCRC32(string strText)
        {
            // ASCII turns every non-ASCII character into '?' before hashing.
            var textBytes = Encoding.ASCII.GetBytes(strText);
            // Holds the finished value after each byte; the last entry is the CRC of the whole
            // text.
            var crc32 = new uint[textBytes.Length];

            // Fill CRC-32 Lookup Table
            FillCRC32Lookup();

            // Calculate CRC-32
            for (uint intCounter = 0; intCounter <= (textBytes.Length - 1); intCounter++)
                crc32[intCounter] = (UpdateCRC32(textBytes[intCounter])) ^ 0xFFFFFFFF;

            // This is the standard CRC-32, e.g. "123456789" gives 0xCBF43926; the text needs at
            // least one byte, since an empty one makes the index -1 and throws.
            return crc32[textBytes.Length - 1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetFileCRC32(string filename)
        {
            int intCounter = 0;

            // Calculate CRC-32  
            var blockSize = 512 * 512; // Lets read the file like in 512 blocks, doing it this way speeds up the process by many times!
            var bytesRead = 0;

            var crc32 = 0xffffffff;
            // Fill CRC-32 Lookup Table
            FillCRC32Lookup();
            // ReadWrite sharing lets the file be read while other programs still have it open for
            // writing.
            using (var fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The whole file is held in memory, so its length must fit an int-indexed array.
                var textBytes = new byte[fs.Length];
                while (bytesRead < fs.Length)
                {
                    // Reads at most 262144 bytes at a time; the last read is shortened to what
                    // remains.
                    if ((fs.Length - bytesRead) < blockSize)
                        blockSize = (int)fs.Length - bytesRead;

                    bytesRead += fs.Read(textBytes, bytesRead, blockSize);
                    // intCounter carries over between reads, so every byte is fed once, right
                    // after the read that brought it in.
                    for (; intCounter < bytesRead; intCounter++)
                        crc32 = (UpdateCRC32(textBytes[intCounter])) ^ crc32;
                }
            }

            return unchecked((int)crc32);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BytesToHex(byte[] bytes)
        {
            var builder = new StringBuilder();

            foreach (var b in bytes)
            {
                // Two lowercase hex digits per byte, e.g. {0x0A, 0xFF} becomes "0aff".
                builder.Append(b.ToString("x2")); // convert to hex
            }

            return builder.ToString();
        }
        #endregion

        #region File Cleanup
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> BeforeDeleteOldTempFilesGetFilename(string directory, string pattern, int days)
        {
            var nameList = new List<string>();
            try
            {
                if (Directory.Exists(directory))
                {
                    // Only files in subfolders (at any depth) are listed; files lying directly in
                    // directory are not examined.
                    var dirs = Directory.GetDirectories(directory, "*");

                    //Search all sub directory
                    foreach (string dir in dirs)
                    {
                        var files = Directory.GetFiles(dir, pattern);

                        //Get all the file in current directory
                        foreach (var file in files)
                        {
                            var fi = new FileInfo(file);

                            //Check if this file is older than given number of days
                            if (!(fi.CreationTime < DateTime.Now.Subtract(new TimeSpan(days, 0, 0, 0))))
                                continue;

                            // Files whose creation time is more than days days back are listed;
                            // with days 0 every file created before now counts.
                            nameList.Add(file);
                        }

                        // The recursive call lists the files of dir's own subfolders; its errors
                        // are caught and logged inside that call.
                        nameList.AddRange(BeforeDeleteOldTempFilesGetFilename(dir, pattern, days));
                    }
                }
            }
            catch (Exception exc)
            {
                // An error stops the walk at this level and returns what was gathered so far.
                Log.Write(Log.Level.Error, "Delete old temp files error {0}", exc.Message);
            }

            return nameList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteOldTempFiles(string directory, string pattern, int days)
        {
            try
            {
                if (Directory.Exists(directory))
                {
                    var dirs = Directory.GetDirectories(directory, "*");

                    //Search all sub directory
                    foreach (string dir in dirs)
                    {
                        var files = Directory.GetFiles(dir, pattern);

                        //Get all the file in current directory
                        foreach (var file in files)
                        {
                            var fi = new FileInfo(file);

                            //Check if this file is older than given number of days
                            if (!(fi.CreationTime < DateTime.Now.Subtract(new TimeSpan(days, 0, 0, 0))))
                                continue;

                            Log.Write(Log.Level.Info, "Deleted Temp File {0}", file);
                            fi.Delete(); //Delete it
                        }

                        // Recursing before the empty-folder check removes emptied folders from the
                        // bottom up, so a parent emptied this way can go too.
                        DeleteOldTempFiles(dir, pattern, days);
                        TryToDeleteEmptyDirectory(dir);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Write(Log.Level.Error, "Delete temp file error {0}", exc.Message);
            }
            // Logged once per recursion level, also after an error.
            Log.Write(Log.Level.Info, "Delete Temp Finish");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TryToDeleteEmptyDirectory(string baseDir)
        {
            // Counting runs outside the try, so an error listing the folder reaches the caller.
            var fileCount = Directory.GetFiles(baseDir).Length;
            var dirCount = Directory.GetDirectories(baseDir).Length;
            if (fileCount == 0 && dirCount == 0)
            {
                try
                {
                    Directory.Delete(baseDir);
                    Log.Write(Log.Level.Info, "Deleted Empty Directory {0}", baseDir);
                }
                catch (Exception exc)
                {
                    Log.Write(Log.Level.Error, "Delete empty Directory error {0}", exc.Message);
                }
            }
        }
        #endregion

        #region Wait
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Wait(int milliseconds)
        {
            // The timer is created even when the early return follows.
            var timer1 = new System.Windows.Forms.Timer();
            if (milliseconds == 0 || milliseconds < 0) return;

            timer1.Interval = milliseconds;
            timer1.Enabled = true;
            timer1.Start();
            // Tick only fires while messages are pumped, so attaching the handler after Start
            // cannot miss it.
            timer1.Tick += (s, e) =>
                {
                    if (!timer1.Enabled) return;
                    timer1.Stop();
                    timer1.Enabled = false;
                };
            // Spins on DoEvents until Tick disables the timer; other UI events run during the
            // wait, so callers must allow reentrancy.
            while (timer1.Enabled)
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Wait2(int milliseconds)
        {
            var timer1 = new System.Windows.Forms.Timer();
            if (milliseconds == 0 || milliseconds < 0) return;

            timer1.Interval = milliseconds;
            timer1.Enabled = true;
            timer1.Start();
            // The timer is started and the method returns at once, so nothing waits for it.
            timer1.Tick += (s, e) =>
                {
                    if (!timer1.Enabled) return;
                    timer1.Stop();
                    timer1.Enabled = false;
                };
        }
        #endregion

        public static string LastProjectBeforeWsSwitch { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }

        #region Screensaver
        private const int SPI_SETSCREENSAVEACTIVE = 17;
        private const int SPI_GETSCREENSAVEACTIVE = 16;

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool SystemParametersInfo(int uAction, int uParam, ref bool lpvParam, int fuWinIni);

        private static bool _screenSaverIsActive;
        /// <summary>
        /// Each read queries the system and writes into the shared field before returning it.
        /// </summary>
        public static bool IsScreenSaverActive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Get the current value.
                SystemParametersInfo(SPI_GETSCREENSAVEACTIVE, 0, ref _screenSaverIsActive, 0);
                return _screenSaverIsActive;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisableScreenSaver()
        {

            bool zero = false;
            // With this action the flag travels in uParam, 0 turning the screensaver off; fWinIni
            // 0 means the change is not written to the user profile.
            SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, 0, ref zero, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreScreenSaver()
        {
            bool one = true;
            // Turns the screensaver back on regardless of its state before DisableScreenSaver.
            SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, 1, ref one, 0);

            bool zero = false;
            // The queried state lands in a local and is not used.
            SystemParametersInfo(SPI_GETSCREENSAVEACTIVE, 1, ref zero, 0);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Windows.HorizontalAlignment ConvertAlign(System.Drawing.StringAlignment stringAlign)
        {
            // StringAlignment has only these three values; anything else falls back to Center.
            switch (stringAlign)
            {
                case System.Drawing.StringAlignment.Center:
                    return System.Windows.HorizontalAlignment.Center;
                case System.Drawing.StringAlignment.Near:
                    return System.Windows.HorizontalAlignment.Left;
                case System.Drawing.StringAlignment.Far:
                    return System.Windows.HorizontalAlignment.Right;
            }
            return System.Windows.HorizontalAlignment.Center;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.StringAlignment ConvertAlign(System.Windows.HorizontalAlignment stringAlign)
        {
            // Stretch and any other value map to Center.
            switch (stringAlign)
            {
                case System.Windows.HorizontalAlignment.Center:
                    return System.Drawing.StringAlignment.Center;
                case System.Windows.HorizontalAlignment.Left:
                    return System.Drawing.StringAlignment.Near;
                case System.Windows.HorizontalAlignment.Right:
                    return System.Drawing.StringAlignment.Far;
            }
            return System.Drawing.StringAlignment.Center;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResetDirectShowFilters()
        {
            // RegistryUtil.GetWin8 selects the 64 filter folder; ApplicationPath is joined without
            // a separator and must end with one.
            if (RegistryUtil.GetWin8())
            {
                DirectShowFilter.RegisterDirectShowFilters(BasicApplication.ApplicationPath + @"Common\bin\DirectShowFilters64\");
            }
            else
            {
                DirectShowFilter.RegisterDirectShowFilters(BasicApplication.ApplicationPath + @"Common\bin\DirectShowFilters\");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncodeUrlParameter(string searchText)
        {
            var encodedSearchText = new StringBuilder();

            foreach (var c in searchText)
            {
                // Char.IsLetterOrDigit also accepts non-ASCII letters, which stay unencoded, e.g.
                // "ä" passes as it is.
                if (Char.IsLetterOrDigit(c) ||
                    (c == '-') || (c == '_') || (c == '.') || (c == '!') || (c == '~') ||
                    (c == '*') || (c == '\'') || (c == '(') || (c == ')'))
                {
                    encodedSearchText.Append(c);
                }
                else if (c == ' ')
                {
                    // Space becomes '+', form style, e.g. "a b" gives "a+b".
                    encodedSearchText.Append('+');
                }
                else
                {
                    // Every other character is written as its UTF-8 bytes in %XX form, e.g. "&"
                    // gives "%26" and "€" gives "%E2%82%AC".
                    foreach (var oneByte in Encoding.UTF8.GetBytes(c.ToString()))
                    {
                        encodedSearchText.Append('%');
                        encodedSearchText.Append(String.Format("{0:X2}", oneByte));
                    }
                }
            }

            return encodedSearchText.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DoEvents()
        {
            System.Windows.Threading.DispatcherFrame frame = new DispatcherFrame();
            // The Background-priority callback ends the nested frame, so all queued work of higher
            // priority runs before PushFrame returns.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)delegate
            {
                frame.Continue = false;
            }, DispatcherPriority.Background);
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Selects which configured check URL GetPublicIP and GetPublicIpHttps use.
        /// </summary>
        public enum ServerType
        {
            MainServer,
            BackUpServer,
            TestServer
        }

        public enum TextEncoding  //see http://msdn.microsoft.com/de-de/library/system.text.encoding%28v=vs.110).aspx
        {
            /// <summary>
            /// Each value is the code page number EncodeStringToByte and DecodeByteToString pass to
            /// Encoding.GetEncoding.
            /// </summary>
            UTF_16LE = 1200,
            UTF_16BE = 1201,
            Windows_1252 = 1252,
            UTF_32LE = 12000,
            UTF_32BE = 12001,
            UTF_7 = 65000,
            UTF_8 = 65001,
            ASCII = 20127,
            ISO_8859_1 = 28591
        }
    }

    #region Other functional classes
    public class RestartApplicationException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RestartApplicationException()
        {
            // Logs on construction, so a log line is written even when the exception is never
            // thrown.
            Log.Write(Log.Level.Error, @"RestartApplication");
        }
    }

    public class RestartApplicationWsException : Exception
    {
        /// <summary>
        /// Set once by the constructor and exposed read-only through Prod2Backup.
        /// </summary>
        private bool _prod2Backup;

        public bool Prod2Backup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _prod2Backup; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RestartApplicationWsException(bool Prod2Backup)
        {
            _prod2Backup = Prod2Backup;
            Log.Write(Log.Level.Error, @"RestartApplication");
        }
    }
    #endregion
}
