/*
 * Runs a device export job and offers static device-selection helpers. TracksSetup initialises the
 * shared CutBase with the first track's track, video and audio ids, and returns false for an empty
 * list, which makes the base track loop fail. The static helpers ask AlternativeExportPresent
 * which of the given devices have an export.
 */
using System.Collections.Generic;
using TORBENIX.Conversion;
using TORBENIX.Basics;

using TORBENIX.Projects;
using PvLogiciels.dotNetProtector.Runtime;

namespace TORBENIX.Function
{
  public class FunctionCutDevice : FunctionCutBase
  {
    protected override bool ReadParameter(params object[] parameter)
    {
      WhiteBoxProtection.ExecutedMethod(15754240);

      if (!base.ReadParameter(parameter))
        return false;

      return true;
    }
    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(15754241);
      if (tracks.Count > 0)
        _cutBase.Init(tracks[0].TrackId, tracks[0].VideoId, tracks[0].AudioId);
      else
        return false;

      return true;
    }
    protected override bool TrackSetup(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(0);
      return false;
    }
    protected override bool TrackRun(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(0);
      return false;
    }
    public static List<int> DevicesWithExport(List<int> checkDevices)
    {
      WhiteBoxProtection.ExecutedMethod(15754242);
      AlternativeExportPresent exportDevices = new AlternativeExportPresent(checkDevices);
      return exportDevices.Check();
    }

    public static int SelectDeviceForExport()
    {
      WhiteBoxProtection.ExecutedMethod(15754243);
      int selectedDeviceId = Settings.CurDevice;
      List<int> exportDevices = DevicesWithExport(new List<int> { selectedDeviceId });
      // Returns -1 when the current device has an export and -2 when it has none; the device id
      // itself is never returned.
      return (exportDevices.Count > 0) ? -1 : -2;
    }

  }
}
