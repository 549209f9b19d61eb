/*
 * Cuts each track to MP4 by time with CutMp4, using the destination hash from Settings and the
 * file name set by FunctionCutBase.
 */
using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  class FunctionCutMp4: FunctionCutBase
  {
    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(0);
      return true;
    }

    protected override bool TrackSetup(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(1);
      
      if (!base.TrackSetup(track))
        return false;
      
      return true;
    }

    protected override bool TrackRun(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(0);

      if (!base.TrackRun(track))
        return false;

      SetStatusMsg("");
      CutMp4 cutMp4 = new CutMp4();
      // _outputWriterOffset is passed by ref, so the cutter can replace it; TrackDone later passes
      // the same list to the error-label renaming in FunctionCutBase.
      if (!cutMp4.CutMp4File(CutHandlingType.byTimeOnlyVideo, track, ref _outputWriterOffset, _filename, Settings.DestinationHash))
      {
        Logger.Instance.Error("Error while cutting Mp4! Please report issue!");
        return false;
      }

      return true;
    }

  }
}
