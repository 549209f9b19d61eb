using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;

namespace TORBENIX.Conversion
{
  /// <summary>
  /// Helpers of the cut scripts: durations of byte counts and the device's FAT handling.
  /// </summary>
  public static class CcScriptHelper
  {
    /// <summary>
    /// Seconds that bytes take at a bit rate (bit/s); 0 for no rate.
    /// </summary>
    public static double SecondsOfBytesMpegPS(int bitrate, long bytes)
    {
      return bitrate <= 0 ? 0 : bytes * 8.0 / bitrate;
    }

    /// <summary>
    /// Bytes an end cut needs after its last kept packet to close the GOP: one MiB per further cut.
    /// </summary>
    public static long EndCutDuration(int furtherCuts)
    {
      return (furtherCuts + 1) * 1048576L;
    }

    public static void CcShowMessage(string text)
    {
      Helper.SetOutputTextToMainWindow(text);
    }

    /// <summary>
    /// Defragmenting a FAT device is the device's own tool; here it is noted in the log.
    /// </summary>
    public static void ForceFatDefragment(string path)
    {
      Logger.Instance.Info("FAT defragmentation requested for " + path);
    }
  }

  public enum CoCutProperty
  {
    Inf,
    Map
  }

  /// <summary>
  /// Names of the files a cut writes for a device: the index (.inf) and map (.map) beside the cut file.
  /// </summary>
  public class FileCutter
  {
    private readonly ExportDevice _device;

    public FileCutter(ExportDevice device)
    {
      _device = device;
    }

    public string GetFileName(string cutFilenameBase, CoCutProperty property, string suffix)
    {
      return Path.ChangeExtension(cutFilenameBase, null) + suffix + (property == CoCutProperty.Inf ? ".inf" : ".map");
    }
  }

  public static class AVExtentions
  {
    public const string TsExtention = ".ts";
  }
}
