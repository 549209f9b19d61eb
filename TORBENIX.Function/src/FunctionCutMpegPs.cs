/*
 * Cuts each track into an MPEG-PS file. TracksSetup returns true without the base setup,
 * TrackSetup uses the base, and TrackRun, after the base run, passes the track, output folder,
 * file name and progress counters to CutMpegPs.
 */
using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  class FunctionCutMpegPs: FunctionCutBase
  {
    /// <summary>
    /// Skips the base setup, so no setup is done for the track list as a whole.
    /// </summary>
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

    /// <summary>
    /// Writes the kept ranges as MPEG-PS (CutMpegPs: demultiplexed, then muxed) into the output folder.
    /// </summary>
    protected override bool TrackRun(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(0);

      if (!base.TrackRun(track))
        return false;

      SetStatusMsg("");
      // A false result fails this track, so TracksRun stops and Start reports the run as failed.
      if (!new CutMpegPs().CutMpegPsFile(track, _outputBaseFolder, _filename, _progessInterface, _currentTrackNumber, _numberOfTracks))
        return false;
      
      return true;
    }
  }
}
