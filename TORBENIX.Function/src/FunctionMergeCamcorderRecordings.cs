/*
 * Merges camcorder recordings that come as several references into one source and cuts the result
 * as TS. FunctionMergeCamcorderRecordingsHelper.ExecuteMerge, which the Technisat export also
 * uses, builds the joined cut areas and asks the user how to proceed. It then fetches the merged
 * file and its offsets and keeps them in static fields. FunctionMergeCamcorderRecordings prepares
 * tracks with status MultipleReferences through PrepareMerge before the FunctionCutTs cut. It
 * works on clones, so a failed preparation leaves the caller's list holding its original track
 * objects.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  public class FunctionMergeCamcorderRecordingsHelper
  {
    /// <summary>
    /// Set only after a successful merge and shared by every caller in the process.
    /// </summary>
    public static string LastMergedFilename = null;
    public static List<long> FileOffsets = null;

    public static Tuple<string, List<long>> ExecuteMerge(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(15754380);
      
      string mgfFilename;
      List<long> submgfFileOffsets;

      // A cut file without slides has nothing to merge, so the base filename is returned with null
      // offsets.
      var slides = track.CutFile as FileWithSlides;
      if(slides == null)
        return Tuple.Create(track.FilenameBase, (List<long>)null);

      var metadata = Camcorder.FillCutAreaList(track.FilenameBase, Helper.DecideWhichCutAreaUse());
      Camcorder.MergeExtractedPtsAreaToCutARea(metadata);
      var joinedCutArea = track.GetJoinCutListForCamcorderCutDialog(slides, metadata);

      PromtWindows m_winPopup = null;
      Helper.AbortOption abortOption = new Helper.AbortOption();
      // Conflicting PTS areas mean the result has gaps; the prompt offers to abort, to re-check or
      // to continue.
      if (metadata.ConflictingPtsAreas.Count > 0)
      {
        m_winPopup = new PromtWindows(Settings.Language().Translate("The result got gaps, please solve the issue and re-check the PTS panel again! Abort?"),
          Settings.Language().Translate("Camcorder Recordings Merge"),
            Settings.Language().Translate("Abort"),
            Settings.Language().Translate("re-check select tool"),
            Settings.Language().Translate("Continue indepent files merge"), true, 2);

        PromtWindows.Result result = m_winPopup.ShowDialog();
        switch (result)
        {
          case PromtWindows.Result.First:
            // OperationCanceledException is not a UserCancelException, so inside
            // FunctionBase.Start these throws end the job as Failed, not Canceled.
            throw new OperationCanceledException(m_winPopup.WaiterString);
          case PromtWindows.Result.Second:
            // The re-check choice differs from a plain abort only by its inner exception chain,
            // which ends in AbortByUserException.
            throw new OperationCanceledException(m_winPopup.WaiterString, new Exception(m_winPopup.WaiterString, new AbortByUserException()));
          case PromtWindows.Result.Third:
            break;
          default:
            break;
        }

      }
      else if(Settings.AskBeforeOperation)
      {
        m_winPopup = new PromtWindows(Settings.Language().Translate("All discontinuities of video are fixed?"),
          Settings.Language().Translate("Camcorder Recordings Merge"),
            Settings.Language().Translate("Continue"),
            Settings.Language().Translate("Abort"),
            Settings.Language().Translate("Do not prompt me in future"), true);

          PromtWindows.Result result = m_winPopup.ShowDialog();
          switch (result)
          {
            case PromtWindows.Result.First:
              break;
            case PromtWindows.Result.Second:
              throw new OperationCanceledException(m_winPopup.WaiterString);
            case PromtWindows.Result.Third:
              // The question is switched off, in the setting and in the window's check box, only
              // when the "do not prompt" box is checked; either way the merge continues.
              if (m_winPopup.IsChecked)
              {
                Settings.AskBeforeOperation = false;
                AskMeOnMergeWindow.IsChecked = false;
              }
              break;
            default:
              break;
          }
      }
      
      // The merged file must exist and have at least one offset; otherwise the merge is cancelled,
      // with the offset count and the file name in the message.
      if(!Camcorder.TryGetMetadata(track.FilenameBase, out mgfFilename, out submgfFileOffsets))
      {
        throw new OperationCanceledException(Settings.Language().Translate("TryGetMetadata failed!"));
      }
      if(!System.IO.File.Exists(mgfFilename) || submgfFileOffsets.Count == 0)
      {
        throw new OperationCanceledException("Required files could not be created!" + submgfFileOffsets.Count + "-" + mgfFilename);
      }

      FileOffsets = submgfFileOffsets;
      LastMergedFilename = mgfFilename;

      return Tuple.Create(mgfFilename, submgfFileOffsets);
    }
  }

  class FunctionMergeCamcorderRecordings: FunctionCutTs
  {
    /// <summary>
    /// A track with status OK goes straight to the TS setup. A MultipleReferences track is prepared
    /// here and must turn OK. Any other status also goes on unchanged.
    /// </summary>
    protected override bool TrackSetup(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(15754380);

      // A track already scanned OK (or prepared so by TracksSetup) goes on to the TS cut.
      if (track.CamcorderScanStatus == VideoTrack.ScanResult.OK)
      {
        return base.TrackSetup(track);
      }
      else
      {
        if (track.CamcorderScanStatus == VideoTrack.ScanResult.MultipleReferences)
        {
          PrepareMerge(track, _handling);
          if (track.CamcorderScanStatus != VideoTrack.ScanResult.OK)
          {
            throw new ApplicationException("Can't run FunctionMergeCamcorderRecordings! Please report issue!");
          }
        } // else it has already been prepared...
      }

      return base.TrackSetup(track);
    }

    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(15754380);

      // Works on clones because PrepareMerge changes their scan status; the caller's list is
      // switched to the clones only after every track has passed.
      var tempList = new VideoTrackList();
      tracks.ForEach(a => tempList.Add(a.Clone() as VideoTrack));
      foreach (VideoTrack track in tempList)
      {
        if (track.CamcorderScanStatus == VideoTrack.ScanResult.MultipleReferences)
        {
          if (track.CutList.Count > 0)
          {
            PrepareMerge(track, _handling);
            if (track.CamcorderScanStatus != VideoTrack.ScanResult.OK)
            {
              throw new ApplicationException("Can't run FunctionMergeCamcorderRecordings! Please report issue!");
            }
          }
          else
          {
            // A multi-reference track without cut ranges stops the job, because the false return
            // makes TracksRun fail.
            Logger.Instance.Info("Please run on PTS panel 'Search' for incontinuities in source video to automaticly repair them...");
            return false;
          }
        }
      }

      // The contents are replaced in place, and TracksRun calls TracksSetup before its foreach, so
      // the loop then runs over the clones.
      tracks.Clear();
      tempList.ForEach(a => tracks.Add(a));

      return true;
    }

    private void PrepareMerge(VideoTrack mainTrack, DeviceHandling handling)
    {
      WhiteBoxProtection.ExecutedMethod(15754380);

      var slides = mainTrack.CutFile as FileWithSlides;

      PunktMessage pm = null;
      PlayTimeSearchSettings playTimeSearchSettings = new PlayTimeSearchSettings(mainTrack, pm, handling);
      playTimeSearchSettings.ErrorCheck = Settings.PlayTimeSearchErrorCheck;
      playTimeSearchSettings.FastBoost = Settings.PlayTimeSearchFastBoostValue;

      // Splits the slides into tracks using the PTS search settings; at least one of them must be
      // video.
      var tracks = slides.GetVideoTracks(playTimeSearchSettings);
      if (!tracks.Any(a => a.Value.IsVideo()))
      {
        throw new OperationCanceledException("Please run on PTS panel 'Search' for incontinuities in source video to automaticly repair them...");
      }

      if(mainTrack.CamcorderScanStatus == VideoTrack.ScanResult.MultipleReferences)
      {
        // Each video track's cut list is registered under the main file name. The areas are
        // extracted in one call, and the registration is cleared again before the status is set.
        foreach (KeyValuePair<long, Track> entry in tracks.Where(a => a.Value.IsVideo()))
        {
          var videoTrack = entry.Value as VideoTrack;
          if (videoTrack != null)
            Camcorder.RegisterMetadataForAutoCut(mainTrack.FilenameBase, videoTrack.CutList);
        }
        var scanResult = Camcorder.ExtractCutAreaFromEachTrack(mainTrack.FilenameBase, Helper.DecideWhichCutAreaUse());
        Camcorder.ResetMetadataForAutoCut(mainTrack.FilenameBase);
        // Success becomes OK and anything else becomes UnspecifiedError, which makes both callers
        // throw ApplicationException.
        mainTrack.CamcorderScanStatus = scanResult ? VideoTrack.ScanResult.OK : VideoTrack.ScanResult.UnspecifiedError;
      }
    }
  }
}
