/*
 * Cuts each track by demultiplexing. FunctionCutBase.TrackSetup supplies the output folder and
 * file name, and TrackRun passes them to CutDemux together with the track's PTS list, byte offsets
 * and track id. A false result from CutFile ends the whole track loop.
 */
using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  class FunctionCutDemux: FunctionCutBase
  {
    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(0);
      return true;
    }

    protected override bool TrackSetup(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(0);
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
      CutDemux cutBase = new CutDemux();
      if (!cutBase.CutFile(_outputBaseFolder, _filename, track.PtsList, track.ByteOffsets, track.TrackId))
        return false;

      return true;
    }
  }
}
