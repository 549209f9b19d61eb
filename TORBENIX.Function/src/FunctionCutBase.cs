using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Projects;
#if PROTECT
using PvLogiciels.dotNetProtector.Runtime;
#endif

namespace TORBENIX.Function
{
  public class FunctionCutBase : FunctionBase
  {
    protected string _outputBaseFolder;
    protected string _filename;
    protected List<long> _outputWriterOffset;
    protected bool _showOutputFolderLink = true;

    protected override bool ReadParameter(params object[] parameter)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(20);
#endif
      if (!base.ReadParameter(parameter))
        return false;

      return true;
    }

    protected override bool TrackSetup(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(21);
#endif
      if (!base.TrackSetup(track))
        return false;

      // dest. File setup
      BaseFunctions.ExtractFilename(track.FilenameBase, ref _outputBaseFolder, ref _filename);
      return true;
    }

    protected override bool TrackRun(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(22);
#endif
      if (!base.TrackRun(track))
        return false;

      return true;
    }

    protected override bool TrackDone(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(23);
#endif
      // Do renaming

      CheckForFat(new VideoTrackList { track });

      // Rename the last file (if more or equal one is generated)
      RenameOutputFile(track);

      // Must be done after renaming
      if(_showOutputFolderLink)
        Helper.SetOutputTextToMainWindow(track.IncludePath);

      return base.TrackDone(track);
    }

    protected override bool TracksDone(VideoTrackList tracks)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(24);
#endif
      return base.TracksDone(tracks);
    }

    protected bool CheckForFat(VideoTrackList tracks)
    {
      bool ret = true;
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(24);
#endif
      if (tracks.Count > 0)
      {
        TORBENIX.Basics.Logger.Instance.Info("Check for FAT");
        TORBENIX.Conversion.CutBase cutBase = new TORBENIX.Conversion.CutBase();
        cutBase.Init(tracks[0].TrackId, tracks[0].VideoId, tracks[0].AudioId);

        int videoBitrate, audioBitrate, videoType, residentialTime;
        double deltaFactor = Settings.SafetyDeltaDriveCheckPercent;
        
        string piecesFolder = Settings.DebugSaveFolder + "\\Pieces";
        Directory.CreateDirectory(piecesFolder);
        foreach (VideoTrack track in tracks)
        {
          var linearRate = cutBase.CalculateRequiredLinearRate(track, out videoBitrate, out audioBitrate, out videoType, out residentialTime);
          if (linearRate < 0)
          {
            ret = false;
            continue;
          }
          string testOnCcCutPiece = null;
          if (Settings.IsTd2)
          {
            List<int> byteOffsets = track.ByteOffsets.Values.ToList();
            var dd = Settings.Instance().Device();
            FileCutter fileCutter = new FileCutter(dd);

            string bdcInf = fileCutter.GetFileName(track.CutFilenameBase, CoCutProperty.Inf, "");
            string bdcMap = fileCutter.GetFileName(track.CutFilenameBase, CoCutProperty.Map, "");

            var dId = dd.StringToId(bdcInf);
            long sDriveCheckBegMiB = cutBase.cutListFilterBegin + 1;
            long sDriveCheckOffset = Settings.SafeDriveMinimumStartSizeMiB / 10;

            if(byteOffsets.Exists(b => b > sDriveCheckBegMiB) ||
              dd.AvailableMiB(dId) < sDriveCheckOffset)
            {
              testOnCcCutPiece = piecesFolder + "\\CheckResultMovie.mpg";

              cutBase.CutPartToFileNotProtected(testOnCcCutPiece);
            }
          }

          var testSourceItem = testOnCcCutPiece ?? (Settings.IsTd2 ? track.BdFilenamePiece : track.FilenameBase);
          var driveCheckDone = 0;
          try
          {
            MultiplexorData mdInput = new MultiplexorData(testSourceItem, out audioBitrate, out videoBitrate);

            Logger.Instance.Info(string.Format("Bitrate calculation: {0}v and {1}a and {2}t, Files: {3}",
              mdInput.VideoBitrate / 1000, mdInput.AudioBitrate / 1000, linearRate / 1000, testSourceItem));
        
            if (0 == cutBase.driveCheck(Settings.DebugSaveFolder + "\\CheckItems.txt",
                      piecesFolder, "CheckResultMovie",
                      linearRate,
                      Settings.SafetyMinimumFree,
                      Settings.SafeDriveMinimumStartSize,
                      Settings.SafeDriveCheckDelta,
                      Settings.DriveCheckFreeCorrectionCone,
                      Settings.DriveCheckSearchGrade,
                      CcScriptHelper.SecondsOfBytesMpegPS(mdInput.VideoBitrate, CcScriptHelper.EndCutDuration(0)),
                      (int)cutBase.cutListFilterBegin, (int)cutBase.cutListFilterLast,
                      (Settings.IsTd2 ? 0x4c : 0),
                      deltaFactor))
            {
              TORBENIX.Basics.Logger.Instance.Info("FAT OK");
              driveCheckDone = -1;
            }
          }
          catch (Exception ex)
          {
            cutBase.SimpleLog("Error reading data from: " + testSourceItem + " Exception:" + ex.ToString());
            driveCheckDone = 2;
            ret = false;
          }

          if (driveCheckDone != -1)
          {
            if (Settings.FatReorgAllowed)
            {
              PromtWindows m_winPopup = new PromtWindows(
                Settings.Language().Translate("Exporting your track to this device would exceed its capacity.\n") +
                Settings.Language().Translate("A FAT defragmentation might solve the problem.\n") +
                Settings.Language().Translate("Should TORBENIX-MS Toolbox automatically defragment your device?"),
                Settings.Language().Translate("FAT full"),
                "", "",
                Settings.Language().Translate("Cancel"));
              PromtWindows.Result result = m_winPopup.ShowDialog();
              switch (result)
              {
                case PromtWindows.Result.First:
                  CcScriptHelper.CcShowMessage(Settings.Language().Translate("Start defragment!"));
                  CcScriptHelper.ForceFatDefragment(Settings.CutDestinationPath());
                  Logger.Instance.Info("Defragmentation process on export item called...");
                  break;
                case PromtWindows.Result.Second:
                  break;
                case PromtWindows.Result.Third:
                  _canceled = true;
                  throw new UserCancelException();
                default:
                  break;
              }
            }
            else
            {
              string txt = Settings.Language().Translate(
               "The estimation of the export disk space produced still not enough free storage after FAT Reorg.\n") +
                 "\n" + Settings.Language().Translate(
                "Please increase: Minimum_disk_space_free_in_MiB, Forced_FAT_defragment_disabled, ") + "\n" +
                Settings.Language().Translate("Drive_check_free_correction_cone, Safety_delta_drive_check_percent") + "\n" +
                "\n" + Settings.Language().Translate("And export the video one more time.");
              PromtWindows m_winPopup = new PromtWindows(
                txt,
                Settings.Language().Translate("Drivecheck"), "", "",
                Settings.Language().Translate("ok"));
              m_winPopup.ShowDialog();
              m_winPopup.Close();
              ret = false;
              break;
            }
          }
        }
      }
      return ret;
    }

    protected void RenameOutputFile(VideoTrack track)
    {
      List<CutArea> listOfCutArea = null;
      Dictionary<string, string> outputFiles = track.OutputDecoratedFilenames;
      if (track.IsCamcorder)
      {
        listOfCutArea = track.GetJoinCutListForCamcorderCutDialog();
      }

      List<string> renamedFiles = null;
      if (track.ErrorAreaList != null &&
        track.ErrorAreaList.Any(e => track.CutList.Any(c =>
          (e.StartTime > c.StartTime && e.StartTime < c.EndTime) ||
          (e.EndTime > c.StartTime && e.EndTime < c.EndTime))))
      {
        renamedFiles = BaseFunctions.DecorateWithErrorLabel(track.FilenameBase, _outputWriterOffset,
          listOfCutArea, outputFiles, track.CutFile);
      }
      if (renamedFiles != null)
      {
        outputFiles = new Dictionary<string, string>();
        foreach (string files in renamedFiles)
          outputFiles.Add(files, "");
      }
      if (Settings.TorbenixMediaExportShortFilename)
      {
        // Shorten the names
        var renamedShortFiles = BaseFunctions.EnsureFilenamesArePhysicalShort(outputFiles);
        outputFiles = new Dictionary<string, string>();
        foreach (string files in renamedShortFiles)
          outputFiles.Add(files, "");
      }
      track.OutputDecoratedFilenames = outputFiles;
    }
  }
}
