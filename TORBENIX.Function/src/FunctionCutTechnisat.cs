/*
 * Exports tracks as TS files for Technisat media through TechnisatMediaRecoding and offers helpers
 * to pick a target device and a free export id. ReadParameter takes the export mode. TracksSetup
 * resets the per-job list of written TS paths and initialises the shared CutBase. TrackRun exports
 * only picture files, camcorder tracks or tracks without cut ranges, merging camcorder recordings
 * first. PutRecordInThread walks the collected paths on a background thread and records each file
 * where SnapHelper reports SNAP running; the static helpers chain device presence, FAT partition
 * and free-id checks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  public class FunctionCutTechnisat : FunctionCutBase
  {
    private TechnisatExportMode _mode;
    /// <summary>
    /// Full paths of the TS files written during this job; TrackRun fills the list and
    /// PutRecordInThread reads it.
    /// </summary>
    private List<string> _exportedTsFiles;
    private string _curMfpFile;
    private VideoTrackList _tracks;
    private bool _recodeFilename;

    protected override bool ReadParameter(params object[] parameter)
    {
      WhiteBoxProtection.ExecutedMethod(-2147483633);
      int idx = 0;
      try
      {
        // The first parameter is unboxed to TechnisatExportMode; a wrong type makes ReadParameter
        // return false and the job fail.
        _mode = (TechnisatExportMode)parameter[idx];
      }
      catch { return false; }
      return base.ReadParameter(parameter);
    }

    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(16777265);
      // Kept for the whole job; the export list and the MFP name are reset here so each run starts
      // empty.
      _tracks = tracks;

      _exportedTsFiles = new List<string>();
      _curMfpFile = "";

      if (!base.TracksSetup(tracks))
        return false;

      // The first track's ids initialise the shared CutBase; an empty list returns false, so the
      // base loop reports failure.
      if (tracks.Count > 0)
        _cutBase.Init(tracks[0].TrackId, tracks[0].VideoId, tracks[0].AudioId);
      else
        return false;

      return true;
    }

    protected override bool TrackSetup(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(-1073741690);
      SetStatusMsg("");

      // A radio track does not fail the job: setting _skipThisTrack and returning true makes
      // TracksRun go on to the next track without calling TrackRun or TrackDone.
      if (track.IsRadio)
      {
        Logger.Instance.Error("Radio streams not supported in Technisat recoding!");
        _skipThisTrack = true;
        return true;
      }

      if (!base.TrackSetup(track))
        return false;

      // dest. File setup
      BaseFunctions.ExtractFilename(track.FilenameBase, ref _outputBaseFolder, ref _filename);
      // This overwrites the counter that TracksRun incremented, so Progress and ProgressRate use
      // the TrackId instead of the loop position when they divide by the track count.
      _currentTrackNumber = track.TrackId;

      return true;
    }

    protected override bool TrackRun(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(-16777204);
      if (!base.TrackRun(track))
        return false;

      var currentCutList = track.CutList;
      // Camcorder tracks use the joined cut list from the camcorder cut dialog instead of CutList.
      if (track.IsCamcorder)
        currentCutList = track.GetJoinCutListForCamcorderCutDialog();

      SetStatusMsg("");
      // Only these tracks are exported; a normal track with cut ranges returns true without
      // writing anything or adding to the export list.
      if (track.IsPictureFile || track.IsCamcorder || (currentCutList.Count == 0))
      {
        string srcFilenameBase = track.FilenameBase;
        // Adds "/" unless the folder already ends with a backslash: D:\Out becomes D:\Out/, while
        // D:\Out\ stays as it is.
        string destfilenameBase = track.IncludePath.EndsWith("\\") ? track.IncludePath : track.IncludePath + "/";
        if (track.IsCamcorder)
        {
          // The merge returns the merged file and its per-file offsets, which replace the source
          // name and the track's FileOffsets before the export. Its OperationCanceledException is
          // not a UserCancelException, so Start ends the job as Failed.
          var tuple = FunctionMergeCamcorderRecordingsHelper.ExecuteMerge(track);
          srcFilenameBase = tuple.Item1;
          track.FileOffsets.Clear();
          track.FileOffsets.AddRange(tuple.Item2);
        }
        
        string tsName = destfilenameBase;
        if (_recodeFilename)
        {
          tsName = BaseFunctions.EnsureGoodAndShortFilenameFromBase(
            BaseFunctions.CutArchivFilenameWithFolder(_filename + AVExtentions.TsExtention),
            Settings.TorbenixMediaExportShortFilename,
            false //ignore guid
            );
        }
        else
        {
          tsName = BaseFunctions.EnsureGoodAndShortFilenameFromBase(
            _filename + AVExtentions.TsExtention,
            Settings.TorbenixMediaExportShortFilename,
            false //ignore guid
            );
        }
        TechnisatMediaRecoding tmr = new TechnisatMediaRecoding();
        // _curChildProcessId is passed by ref so the recoder can publish its child process; Cancel
        // and ProgressRate use that id while it is non-zero.
        if (!tmr.Export(track, destfilenameBase + tsName, srcFilenameBase, _mode, true, ref _curChildProcessId))
        {
          Logger.Instance.Info("TS File Recoding failed! Check Logs.");
          // Because _canceled is set, Start treats the returned false as a cancel. It throws
          // UserCancelException, the status becomes Canceled, and its finally block skips closing
          // the device handling.
          _canceled = true;
          return false;
        }
        // The path is stored exactly as it was passed to Export, so PutRecordInThread records the
        // same file.
        _exportedTsFiles.Add(destfilenameBase + tsName);
      }
      return true;
    }

    protected override bool TrackDone(VideoTrack track)
    {
      SetStatusMsg("");
      return base.TrackDone(track);
    }

    /// <summary>
    /// Records the exported files on a background thread so the caller does not wait. It first
    /// reduces the files to their distinct full directories. For each directory where SNAP runs, it
    /// checks the device and the FAT partition, takes one free export id and records every exported
    /// file under it. The lambda reads _exportedTsFiles when the thread runs, not when it is
    /// started.
    /// </summary>
    void PutRecordInThread()
    {
      WhiteBoxProtection.ExecutedMethod(452);
      if (_exportedTsFiles.Count > 0)
      {
        Thread newRec = new Thread(() =>
        {
          List<string> pathList = new List<string>();
          foreach (var fileName in _exportedTsFiles)
          {
            string fullPath = fileName;
            try
            {
              // If the path cannot be resolved, the file path itself is kept, so that entry counts
              // as a folder of its own.
              fullPath = Path.GetFullPath(Path.GetDirectoryName(fullPath));
            }
            catch { }

            if(!pathList.Contains(fullPath))
              pathList.Add(fullPath);
          }

          foreach (var path in pathList)
          {
            if (SnapHelper.IsSnapRunning(path))
            {
              if (!BaseFunctions.DeviceIsThere(path))
              {
                Logger.Instance.Error("Recording failed, no TechnisatMedia device selected!");
                // return ends the whole thread, so no later folder is tried after the first one
                // that fails.
                return;
              }

              // Zero counts as a failure here, as do the negative codes.
              if (ChecksForFatExport(path) <= 0)
              {
                Logger.Instance.Error("Recording failed, only export to partition 1 supported!");
                return;
              }

              var validId = GetFreeFatExportId(path);
              Logger.Instance.Info("Recording " + _exportedTsFiles.Count + " TS files now...");

              // Every collected file is recorded with this folder's id, not only the files inside
              // this folder.
              foreach (var fileName in _exportedTsFiles)
              {
                if (SnapHelper.RecordVideoInfo(validId, fileName))
                  Logger.Instance.Info("#" + validId + "Recording file: " + fileName);
                else
                  Logger.Instance.Error("#" + validId + "Recording failed: " + fileName);
              }
            }
          }
        });
        // Marked as background so the thread does not keep the process alive at exit.
        newRec.IsBackground = true;
        newRec.Start();
      }
    }
    
    public static List<int> DevicesWithExport(List<int> checkDevices)
    {
      WhiteBoxProtection.ExecutedMethod(-1610613620);
      TechnisatMediaExportPresent exportDevices = new TechnisatMediaExportPresent(checkDevices);
      return exportDevices.Check();
    }

    public static List<int> DevicesWithHddExport(List<int> checkDevices)
    {
      WhiteBoxProtection.ExecutedMethod(1073738416);
      TechnisatMediaExportPresent exportDevices = new TechnisatMediaExportPresent(checkDevices);
      return exportDevices.Check(false);
    }

    /// <summary>
    /// Returns -1 when no Technisat disk is present at the path, -2 when CheckForValidId finds no
    /// FAT partition, and otherwise that id.
    /// </summary>
    private static int ChecksForFatExport(string path)
    {
      WhiteBoxProtection.ExecutedMethod(2097164);
      if (!(new TechnisatPresent()).Check(path, createFolderStructure: false))
      {
        Logger.Instance.Error("Technisat hard disk not present! Listings failed!");
        return -1;
      }

      var validId = BaseFunctions.CheckForValidId(path);
      if (validId == -1)
      {
        Logger.Instance.Error("Fat formatted partition not available! Listings failed!");
        return -2;
      }
      return validId;
    }

    /// <summary>
    /// Never returns a negative value: a failed partition check and a failed free-id search both
    /// become 0 through Math.Max, e.g. -2 gives 0.
    /// </summary>
    private static int GetFreeFatExportId(string path)
    {
      WhiteBoxProtection.ExecutedMethod(-2147483632);
      var deviceId = ChecksForFatExport(path);
      if (deviceId >= 0)
      {
        deviceId = BaseFunctions.CheckForFreeExportIdBigDvcMedia(path, 0);
        if (deviceId < 0)
        {
          Logger.Instance.Info("No free export id found! Format export storage in SNAP to delete old existing export files.");
        }
      }

      return Math.Max(deviceId, 0);
    }

    // return: -2, if no TechnisatMedia device was selected
    // or the device id (within the range 1..19)
    // or 0, if cancel (or no TD present) happened
    public static int SelectDeviceForExport()
    {
      WhiteBoxProtection.ExecutedMethod(-2147483629);
      TechnisatMediaExportSelector selector = new TechnisatMediaExportSelector();
      // Shows the device selector in a prompt; only the first button continues, and any other
      // result returns 0.
      var selDialog = new PromtWindows(selector, BaseFunctions.ManagedByTD(), "Ok");
      if (selDialog.ShowDialog() == PromtWindows.Result.First)
      {
        int selectedDeviceId = selector.SelectedDeviceId;

        // The chosen device must report an export; otherwise an error box is shown and -2 is
        // returned.
        List<int> exportDevices = DevicesWithExport(new List<int>() { selectedDeviceId });
        if (exportDevices.Count == 0)
        {
          var m_winPopup = new CustomMessageBox(
            Settings.Language().Translate("No TechnisatMedia device selected!"),
            Settings.Language().Translate("Error"),
            true);
          m_winPopup.ShowDialog();

          return -2;
        }

        // A free-id lookup runs on that device's path, but the value returned is the selected
        // device id, not this export id.
        int validId = GetFreeFatExportId(exportDevices[0].Pathname());
        if (validId < 0)
          return 0;

        return selectedDeviceId;
      }

      return 0;
    }
  }
}
