/*
 * Cuts each track into M2TS output. ReadParameter takes the split size from the first parameter.
 * TrackRun reads the pre-PTS area data, loads the source through CutM2TSHandling and writes the
 * kept ranges into the folder and name that FunctionCutBase.TrackSetup extracted.
 */
using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  public class FunctionCutM2ts: FunctionCutBase
  {
    private long _splitSize;

    protected override bool ReadParameter(params object[] parameter)
    {
      WhiteBoxProtection.ExecutedMethod(0);

      if (!base.ReadParameter(parameter))
        return false;

      int idx = 0;
      try
      {
        // The first parameter must be a boxed long. A boxed int such as 4 fails the unboxing cast,
        // the catch returns false, and Start marks the job Failed.
        _splitSize = (long)parameter[idx];
      }
      catch { return false; }
      return true;
    }

    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(0);
      _cutBase.Init(tracks[0].TrackId, tracks[0].VideoId, tracks[0].AudioId);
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
      
      // Remember PTS Read
      PrePtsBdCut cut = new PrePtsBdCut();
      // When the pre-PTS read fails, the writer offsets come from track.REQUEST_OFFSET_MANUALLY;
      // otherwise _outputWriterOffset keeps whatever it held before.
      if (!cut.GetPrePtsAreaHandlingOftenSecond(track))
        _outputWriterOffset = track.REQUEST_OFFSET_MANUALLY;

      DbgSet.ExportFormatOrig = Settings.ExportFormatOrigM2TS;

      CutM2TSHandling cutM2ts = new CutM2TSHandling();
      if (!cutM2ts.LoadAndSetupFileToCut(new File_m2ts(track.CutFilenameBase, track.CutFile.FileSystemType())))
        return false;

      bool result = cutM2ts.CutFile(_outputBaseFolder, _filename, _splitSize, _outputWriterOffset, track.PpsAreaList);

      // The flag is copied to the track even when the cut failed, before the result is returned.
      track.CheckAvSyncPtsOffsetOk = cutM2ts.checkAvSyncPtsOffsetOk;

      return result;
    }
  }
}
