/*
 * Cuts each track into TS output with CutTsHandling, split by the size given as the first
 * parameter. It then copies the corrected first and last cut points back to the track.
 * FunctionMergeCamcorderRecordings derives from this class.
 */
using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  class FunctionCutTs: FunctionCutBase
  {
    private long _splitSize;

    protected override bool ReadParameter(params object[] parameter)
    {
      WhiteBoxProtection.ExecutedMethod(15754340);

      if (!base.ReadParameter(parameter))
        return false;

      int idx = 0;
      try
      {
        // The value must be a boxed long; any other type returns false and the job fails.
        _splitSize = (long)parameter[idx];
      }
      catch { return false; }
      return true;
    }
    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(15754341);
      _cutBase.Init(tracks[0].TrackId, tracks[0].VideoId, tracks[0].AudioId);
      return true;
    }

    protected override bool TrackSetup(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(15754342);
      if (!base.TrackSetup(track))
        return false;

      return true;
    }

    protected override bool TrackRun(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(15754343);
      if (!base.TrackRun(track))
        return false;

      SetStatusMsg("");
      CutTsHandling cutTs = new CutTsHandling();
      if (!cutTs.LoadAndSetupFileToCut(track.CutFilenameBase))
        return false;

      bool result = cutTs.CutFile(_outputBaseFolder, _filename, _splitSize, _outputWriterOffset);

      // The corrected cut points are copied even when CutFile failed, before its result is
      // returned.
      track.CorrectedCutFirst = cutTs.CorrectedCutFirst;
      track.CorrectedCutLast = cutTs.CorrectedCutLast;

      return result;
    }
  }
}
