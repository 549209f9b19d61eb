using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TORBENIX.Projects;

namespace TORBENIX.Basics
{
  /// <summary>
  /// The user ended a job (e.g. at a prompt).
  /// </summary>
  public class UserCancelException : Exception
  {
    public UserCancelException() : base("Canceled by user") { }
  }

  /// <summary>
  /// The user broke off a step and asked to go back to it.
  /// </summary>
  public class AbortByUserException : Exception
  {
    public AbortByUserException() : base("Aborted by user") { }
  }

  /// <summary>
  /// File name, time and device helpers of the export jobs.
  /// </summary>
  public static class BaseFunctions
  {
    /// <summary>
    /// Splits a recording's path into the export folder (the cut destination setting, else the
    /// recording's folder) and the file name without extension.
    /// </summary>
    public static void ExtractFilename(string path, ref string folder, ref string name)
    {
      string destination = Settings.CutDestinationPath();
      folder = string.IsNullOrEmpty(destination) ? Path.GetDirectoryName(path) : destination;
      name = Path.GetFileNameWithoutExtension(path);
    }

    /// <summary>
    /// Renames the output files of an export whose kept ranges hold error areas: "_error" goes before the
    /// extension. Returns the new names.
    /// </summary>
    public static List<string> DecorateWithErrorLabel(string filenameBase, List<long> writerOffsets,
      List<CutArea> cutAreas, Dictionary<string, string> outputFiles, CutFile cutFile)
    {
      var renamed = new List<string>();
      if (outputFiles == null)
        return renamed;
      foreach (string file in outputFiles.Keys)
      {
        string target = Path.Combine(Path.GetDirectoryName(file),
          Path.GetFileNameWithoutExtension(file) + "_error" + Path.GetExtension(file));
        if (File.Exists(file))
        {
          if (File.Exists(target))
            File.Delete(target);
          File.Move(file, target);
        }
        renamed.Add(target);
      }
      return renamed;
    }

    /// <summary>
    /// Renames the files to short (8.3) names for devices that read only those. Returns the new names.
    /// </summary>
    public static IEnumerable<string> EnsureFilenamesArePhysicalShort(Dictionary<string, string> outputFiles)
    {
      var renamed = new List<string>();
      if (outputFiles == null)
        return renamed;
      foreach (string file in outputFiles.Keys)
      {
        string target = ShortName(file);
        if (target != file && File.Exists(file))
          File.Move(file, target);
        renamed.Add(target);
      }
      return renamed;
    }

    private static string ShortName(string file)
    {
      string folder = Path.GetDirectoryName(file);
      string name = new string(Path.GetFileNameWithoutExtension(file).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
      string ext = new string(Path.GetExtension(file).Where(char.IsLetterOrDigit).Take(3).ToArray()).ToUpperInvariant();
      if (name.Length <= 8 && Path.GetFileName(file).ToUpperInvariant() == name + "." + ext)
        return file;
      name = name.Length > 6 ? name.Substring(0, 6) : name;
      for (int i = 1; ; i++)
      {
        string target = Path.Combine(folder, name + "~" + i + "." + ext);
        if (!File.Exists(target))
          return target;
      }
    }

    /// <summary>
    /// A file name without characters devices refuse, shortened to 8.3 when asked; withGuid adds a unique part.
    /// </summary>
    public static string EnsureGoodAndShortFilenameFromBase(string filename, bool shortName, bool withGuid)
    {
      string ext = Path.GetExtension(filename);
      string name = Path.GetFileNameWithoutExtension(filename);
      name = new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ' ' ? '_' : c).ToArray());
      if (withGuid)
        name += "_" + Guid.NewGuid().ToString("N").Substring(0, 8);
      if (shortName && name.Length > 8)
        name = name.Substring(0, 8);
      return name + ext;
    }

    /// <summary>
    /// The name of an archived cut (the file name only).
    /// </summary>
    public static string CutArchivFilenameWithFolder(string filename)
    {
      return Path.GetFileName(filename);
    }

    public static bool DeviceIsThere(string path)
    {
      return !string.IsNullOrEmpty(path) && Directory.Exists(path);
    }

    /// <summary>
    /// The id of the first FAT partition that holds the path, -1 when it is on no FAT partition.
    /// </summary>
    public static int CheckForValidId(string path)
    {
      DriveInfo[] drives = DriveInfo.GetDrives();
      for (int i = 0; i < drives.Length; i++)
      {
        try
        {
          if (Path.GetFullPath(path).StartsWith(drives[i].Name) && drives[i].DriveFormat.StartsWith("FAT", StringComparison.OrdinalIgnoreCase))
            return i + 1;
        }
        catch (Exception)
        {
        }
      }
      return -1;
    }

    /// <summary>
    /// The first export id (1..19) from start on whose export folder is not yet used; -1 when all are.
    /// </summary>
    public static int CheckForFreeExportIdBigDvcMedia(string path, int start)
    {
      for (int id = Math.Max(1, start); id <= 19; id++)
        if (!Directory.Exists(Path.Combine(path, "EXPORT" + id.ToString("D2"))))
          return id;
      return -1;
    }

    /// <summary>
    /// The title shown while TechniSat devices are managed.
    /// </summary>
    public static object ManagedByTD()
    {
      return Settings.Language().Translate("TechnisatMedia devices");
    }

    /// <summary>
    /// The root path of a device of the catalogue.
    /// </summary>
    public static string Pathname(this int deviceId)
    {
      DeviceHandling handling;
      return DeviceHandling.Handlings.TryGetValue(deviceId, out handling) ? handling.PathRoot : "";
    }

    /// <summary>
    /// h:mm:ss.fff of a time in milliseconds.
    /// </summary>
    public static string MillisecondToTimeString(Timestamp ms)
    {
      TimeSpan t = TimeSpan.FromMilliseconds(ms == null ? 0 : ms.TotalMSeconds);
      return string.Format("{0}:{1:D2}:{2:D2}.{3:D3}", (int)t.TotalHours, t.Minutes, t.Seconds, t.Milliseconds);
    }

    public static void TimeOutHelper(int ms, string reason)
    {
      Thread.Sleep(ms);
    }

    /// <summary>
    /// The place (0..1) of a time within a play range of the given length.
    /// </summary>
    public static double ReverseTimeCode(Timestamp time, long first, long length)
    {
      if (length <= 0 || time == null)
        return 0;
      return Math.Max(0, Math.Min(1, (double)time.TotalMSeconds / length));
    }
  }

  /// <summary>
  /// Priority of the running jobs: the process's priority class and temporary lowering of a job's thread.
  /// </summary>
  public static class LifeTimeHelper
  {
    private static int _lastId;
    private static readonly Dictionary<int, KeyValuePair<Thread, System.Threading.ThreadPriority>> _lowered =
      new Dictionary<int, KeyValuePair<Thread, System.Threading.ThreadPriority>>();

    public static ProcessPriorityClass ThreadPriority()
    {
      try
      {
        return Process.GetCurrentProcess().PriorityClass;
      }
      catch (Exception)
      {
        return ProcessPriorityClass.Normal;
      }
    }

    /// <summary>
    /// An id for the calling job's priority changes.
    /// </summary>
    public static int KeepMeReasonable()
    {
      return Interlocked.Increment(ref _lastId);
    }

    /// <summary>
    /// Lowers the calling thread to below normal until TempSchedulerNormalised(id).
    /// </summary>
    public static void TempSchedulerLowering(int id)
    {
      lock (_lowered)
      {
        if (!_lowered.ContainsKey(id))
          _lowered[id] = new KeyValuePair<Thread, System.Threading.ThreadPriority>(Thread.CurrentThread, Thread.CurrentThread.Priority);
        _lowered[id].Key.Priority = System.Threading.ThreadPriority.BelowNormal;
      }
    }

    public static void TempSchedulerNormalised(int id)
    {
      lock (_lowered)
      {
        KeyValuePair<Thread, System.Threading.ThreadPriority> entry;
        if (_lowered.TryGetValue(id, out entry))
        {
          entry.Key.Priority = entry.Value;
          _lowered.Remove(id);
        }
      }
    }

    /// <summary>
    /// True while the process runs above normal priority, so running scans are to be lowered again.
    /// </summary>
    public static bool ReCheckPriorityRequired()
    {
      return ThreadPriority() >= ProcessPriorityClass.AboveNormal;
    }
  }
}
