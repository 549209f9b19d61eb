using System;
using System.Text;
using System.IO;
using TORBENIX.Conversion;
using TORBENIX.Basics;
using TORBENIX.Gui;
#if PROTECT
using PvLogiciels.dotNetProtector.Runtime;
#endif
using TORBENIX.Projects;

namespace TORBENIX.Function
{
  class FunctionFormatScan : FunctionBase
  {
    private bool _intense;

    protected override bool ReadParameter(params object[] parameter)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754260);
#endif
      int idx = 0;
      try
      {
        _intense = (bool)parameter[idx];
      }
      catch { return false; }
      return true;
    }

    protected override bool TracksSetup(VideoTrackList tracks)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754261);
#endif
      return true;
    }
    protected override bool TrackRun(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754262);
#endif
      bool ret = true;
      string errFile = track.FilenameBase + ".fs.txt";
      foreach (string file in Directory.GetFiles(Path.GetDirectoryName(track.FilenameBase), "*.fs.txt"))
      {
        File.Delete(file);
      }
      string logMsg = "File: " + track.FilenameBase + "\r\n";
      FormatScanHintList formatScanHints = new FormatScanHintList();
      TimeCodeList timeLineList = track.GetTimeCodeList();
      foreach (TimeCode timeCode in timeLineList)
      {
        track.TimePosition = timeCode.StartTime +
          (_intense ? 0: 200); // for normal mode skip 200 ms at the begin, for intense 0ms
        if (track.Format == null)
        {
          Logger.Instance.Info(track.FormatLines);
          continue;
        }
        logMsg +=
          "Pos: " + BaseFunctions.MillisecondToTimeString(timeCode.StartTime) +
          "Pos: " + timeCode.StartTime + "\r\n" +
          "PTS: " + track.Format.InitPts +
          "Video Res x: " + track.Format.VideoSizeX +
          "SAR x: " + track.Format.AspectRatioX +
          "DAR x: " + track.Format.DisplayAspectRatioX +
          "Res y: " + track.Format.VideoSizeY +
          "SAR y: " + track.Format.AspectRatioY +
          "DAR y: " + track.Format.DisplayAspectRatioY +
          "Progressive: " + track.Format.Progressive +
          "Repeat: " + track.Format.Repeat +
          "Frame rate: " + track.Format.FrameRate +
          "Color depth: " + track.Format.ColorDepth +
          "Signal: " + Enum.GetName(typeof(ColorSignalType), track.Format.SignalType) +
          "Bitrate: " + track.Format.VideoBitrate + "\r\n\r\n";

        FormatScanHint formatScanHint = new FormatScanHint(
          timeCode.StartTime,
          track.Format.InitPts,
          track.Format.VideoSizeX, track.Format.AspectRatioX, track.Format.DisplayAspectRatioX,
          track.Format.VideoSizeY, track.Format.AspectRatioY, track.Format.DisplayAspectRatioY,
          track.Format.Progressive, track.Format.Repeat,
          track.Format.FrameRate,
          track.Format.ColorDepth,
          track.Format.SignalType,
          track.Format.VideoBitrate);
        formatScanHints.Add(formatScanHint);
      }

      track.FormatScanHints = formatScanHints;

      File.WriteAllText(errFile, logMsg, Encoding.Default);

      return ret;
    }

    protected override bool TrackDone(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754262);
#endif
      return true;
    }

    internal static bool HasFormatChanges(VideoTrack track)
    {
      double curTime = track.PlayTime;
      bool ret = false;
      while (curTime > 0)
      {
        --curTime;
        if (track.TimePosition != curTime)
          track.TimePosition = curTime;
        // Read Format
        var f = track.Format;
        if(f != null)
        {
          break;
        }
      }
      return ret;
    }
  }
}
