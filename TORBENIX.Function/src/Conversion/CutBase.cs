using System;
using System.Collections;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
  /// <summary>
  /// The cutting engine of an export job. It is the progress interface of the job's DeviceHandling
  /// session: it runs over the recordings selected for export (Context.SelectedRecordings) and takes the
  /// progress its cutters report. It also works out the rate and room an export needs (drive check).
  /// </summary>
  public class CutBase : IProgress
  {
    /// <summary>Byte positions of the first kept byte and the end of the last kept range of the track.</summary>
    public long cutListFilterBegin;
    public long cutListFilterLast;

    private int _trackId, _videoId, _audioId;
    private long _requiredBytes;
    private string _destination;
    private double _progress;

    public void Init(int trackId, int videoId, int audioId)
    {
      _trackId = trackId;
      _videoId = videoId;
      _audioId = audioId;
    }

    /// <summary>
    /// Resets what belongs to one track.
    /// </summary>
    public void CleanUp()
    {
      cutListFilterBegin = 0;
      cutListFilterLast = 0;
      _requiredBytes = 0;
      _progress = 0;
    }

    #region IProgress
    public IList Tracks { get { return Context.SelectedRecordings; } }

    public double BaseFactor()
    {
      return _progress;
    }

    public void ReportProgress(int threadId, int curTitle, int maxTitle, double percent, TimeSpan time)
    {
      _progress = Math.Max(0, Math.Min(1, percent / 100.0));
    }

    public void ReportTitle(int curTitle, int maxTitle, ProtectedStringEx title, ProtectedStringEx detail)
    {
      Logger.Instance.Info(string.Format("{0} ({1}/{2}) {3}", title, curTitle, maxTitle, detail));
    }
    #endregion

    /// <summary>
    /// Bytes per second the export of the track's kept ranges needs; -1 when the recording has no size
    /// or play time. Bit rates are taken from the file, videoType is the track type, residentialTime the
    /// kept play time in seconds.
    /// </summary>
    public double CalculateRequiredLinearRate(VideoTrack track, out int videoBitrate, out int audioBitrate,
      out int videoType, out int residentialTime)
    {
      videoBitrate = audioBitrate = residentialTime = 0;
      videoType = (int)track.TrackType;
      _destination = track.IncludePath;
      string file = track.CutFilenameBase;
      if (!File.Exists(file))
        return -1;
      long size = new FileInfo(file).Length;
      MultiplexorData data = new MultiplexorData(file, out audioBitrate, out videoBitrate);
      if (size <= 0 || data.PlayTimeMs <= 0)
        return -1;

      long keptBytes = size;
      if (track.CutList != null && track.CutList.Count > 0)
      {
        keptBytes = track.CutList.Sum(a => Math.Max(0, Math.Min(a.End, size) - a.Start));
        cutListFilterBegin = track.CutList.Min(a => a.Start);
        cutListFilterLast = track.CutList.Max(a => a.End);
      }
      else
      {
        cutListFilterBegin = 0;
        cutListFilterLast = size;
      }
      double rate = size * 1000.0 / data.PlayTimeMs;
      residentialTime = (int)Math.Ceiling(keptBytes / rate);
      _requiredBytes = keptBytes;
      return rate;
    }

    /// <summary>
    /// Writes the first kept range of the track last calculated (at most 4 MiB) as test piece.
    /// </summary>
    public void CutPartToFileNotProtected(string fileName)
    {
      VideoTrack track = Context.SelectedRecordings.FirstOrDefault(t => t.PID == _trackId) ?? Context.SelectedRecordings.FirstOrDefault();
      if (track == null)
        return;
      using (FileStream src = new FileStream(track.CutFilenameBase, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (FileStream dst = new FileStream(fileName, FileMode.Create))
      {
        src.Position = cutListFilterBegin;
        byte[] buffer = new byte[4 << 20];
        int n = src.Read(buffer, 0, (int)Math.Min(buffer.Length, Math.Max(0, cutListFilterLast - cutListFilterBegin)));
        dst.Write(buffer, 0, n);
      }
    }

    public void SimpleLog(string text)
    {
      Logger.Instance.Info(text);
    }

    /// <summary>
    /// Checks that the export destination has room for the kept bytes (plus the end cut's seconds at the
    /// linear rate, deltaFactor percent and the minimum free MiB). Notes the check in checkFile. Returns 0
    /// when it fits, 1 when not.
    /// </summary>
    public int driveCheck(string checkFile, string piecesFolder, string pieceName, double linearRate,
      long safetyMinimumFreeMiB, long safeDriveMinimumStartSizeMiB, long safeDriveCheckDeltaMiB,
      long driveCheckFreeCorrectionConeMiB, int driveCheckSearchGrade, double seconds,
      int cutBegin, int cutLast, int tsOffset, double deltaFactor)
    {
      string dest = string.IsNullOrEmpty(_destination) ? piecesFolder : _destination;
      long free = FreeBytes(dest);
      double required = (_requiredBytes + Math.Max(0, seconds) * Math.Max(0, linearRate)) * (1 + deltaFactor / 100.0)
        + (safetyMinimumFreeMiB + driveCheckFreeCorrectionConeMiB) * 1048576.0;
      int result = free >= required ? 0 : 1;
      try
      {
        File.AppendAllText(checkFile, string.Format("{0:u} {1}: {2} bytes free, {3:F0} required ({4}) -> {5}{6}",
          DateTime.Now, dest, free, required, pieceName, result, Environment.NewLine));
      }
      catch (IOException)
      {
      }
      return result;
    }

    private static long FreeBytes(string folder)
    {
      string full = Path.GetFullPath(folder);
      DriveInfo best = null;
      foreach (DriveInfo d in DriveInfo.GetDrives())
      {
        try
        {
          if (d.IsReady && full.StartsWith(d.Name) && (best == null || d.Name.Length > best.Name.Length))
            best = d;
        }
        catch (Exception)
        {
        }
      }
      return best == null ? long.MaxValue : best.AvailableFreeSpace;
    }
  }
}
