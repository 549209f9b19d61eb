using System;
using System.Diagnostics;
using System.IO;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  /// <summary>
  /// The settings the export and scan jobs (TORBENIX.Function) read.
  /// </summary>
  public static partial class Settings
  {
    /// <summary>
    /// Texts of the jobs: the key itself where there is no translation.
    /// </summary>
    public class Translator
    {
      public string Translate(string key)
      {
        return Localizer.GetString(key);
      }
    }

    /// <summary>
    /// The settings of the running studio: progress of child processes and the export device.
    /// </summary>
    public class Current
    {
      /// <summary>
      /// Progress (0..1) of a child process of a job: 1 once it has ended, else 0.
      /// </summary>
      public double GetProgress(int pid)
      {
        try
        {
          return Process.GetProcessById(pid).HasExited ? 1.0 : 0.0;
        }
        catch (ArgumentException)
        {
          return 1.0;
        }
      }

      public ExportDevice Device()
      {
        return new ExportDevice(CutDestinationPath());
      }
    }

    private static readonly Translator _language = new Translator();
    private static readonly Current _instance = new Current();

    public static Translator Language() { return _language; }

    public static Current Instance() { return _instance; }

    /// <summary>Log the jobs' errors / show a message box when a job fails.</summary>
    public static bool AppoLogNeeded = true;
    public static bool AppoErrorBox = false;

    /// <summary>Export device in TD2 mode (BD pieces, test cut before the drive check).</summary>
    public static bool IsTd2 = false;

    /// <summary>Offer a FAT defragmentation when the export device is full.</summary>
    public static bool FatReorgAllowed = false;

    /// <summary>The error scan reads only up to the end of the last cut area.</summary>
    public static bool ErrorScanOnlyCutRange = true;

    /// <summary>Shortest error area (s) the error scan looks for.</summary>
    public static int ErrorScanMinErrorLength = 5;

    /// <summary>Export files get short (8.3) names.</summary>
    public static bool TorbenixMediaExportShortFilename = false;

    public static bool PlayTimeSearchErrorCheck = true;
    public static int PlayTimeSearchFastBoostValue = 1;

    /// <summary>Ask before merging camcorder clips.</summary>
    public static bool AskBeforeOperation = true;

    /// <summary>Folder of the jobs' debug files (drive check, test pieces).</summary>
    public static string DebugSaveFolder = Path.Combine(Path.GetTempPath(), "TORBENIX", "Debug");

    /// <summary>Event log file of the TS reader (TSR).</summary>
    public static string TsrDataFilename = Path.Combine(DebugSaveFolder, "tsr.txt");

    /// <summary>Export folder; empty: beside the recording.</summary>
    public static string CutDestination = "";

    public static string CutDestinationPath() { return CutDestination; }

    /// <summary>Device selected for device exports.</summary>
    public static int CurDevice = 0;

    /// <summary>Drive check: extra room in percent, minimum free MiB and its parts.</summary>
    public static double SafetyDeltaDriveCheckPercent = 5;
    public static long SafeDriveMinimumStartSizeMiB = 100;
    public static long SafetyMinimumFree = 50;
    public static long SafeDriveMinimumStartSize = 100;
    public static long SafeDriveCheckDelta = 10;
    public static long DriveCheckFreeCorrectionCone = 10;
    public static int DriveCheckSearchGrade = 1;

    /// <summary>M2TS export keeps an M2TS source's own packets.</summary>
    public static bool ExportFormatOrigM2TS = false;

    /// <summary>Identifies the export destination for the cutting session.</summary>
    public static string DestinationHash = "";
  }
}
