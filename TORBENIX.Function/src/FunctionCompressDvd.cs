using System;
using System.Diagnostics;
using System.IO;
using TORBENIX.Conversion;
using TORBENIX.Basics;

#if PROTECT
using PvLogiciels.dotNetProtector.Runtime;
#endif
using TORBENIX.Projects;

namespace TORBENIX.Function
{
  class FunctionCompressDvd : FunctionBase
  {
    string _srcFolder;
    string _destFolder;
    int _compressSize = 0;
    bool _compressResult;

    protected override bool ReadParameter(params object[] parameter)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754200);
#endif
      int idx = 0;
      try
      {
        _srcFolder = (string)parameter[idx];
        _compressSize = (int)parameter[++idx];
      }
      catch { return false; }
      return true;
    }
    protected override bool TracksRun(VideoTrackList tracks) 
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754201);
#endif
      VideoTrack track = tracks.FirstTrack();
      if(track == null)
      {
        return false;
      }
      _destFolder = track.IncludePath.EndsWith("\\") ? track.IncludePath : track.IncludePath + "/";
      DoCompressDvd();

      return _compressResult;
    }

    /// <summary>
    /// Runs Compress32.exe (in the program folder) as child process: source folder, destination folder,
    /// size in MiB and log file. Cancel kills the child (its id is the job's child process id).
    /// </summary>
    private void DoCompressDvd()
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754202);
#endif
      string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Compress32.exe");
      Directory.CreateDirectory(Settings.DebugSaveFolder);
      string log = Path.Combine(Settings.DebugSaveFolder, "Compress32.log");
      ProcessStartInfo info = new ProcessStartInfo(exe,
        Quote(_srcFolder) + " " + Quote(_destFolder) + " " + _compressSize + " " + Quote(log));
      info.UseShellExecute = false;
      info.CreateNoWindow = true;
      Logger.Instance.Info("Compress DVD: " + info.FileName + " " + info.Arguments);
      using (Process child = Process.Start(info))
      {
        _curChildProcessId = child.Id;
        child.WaitForExit();
        _curChildProcessId = 0;
        _compressResult = child.ExitCode == 0;
      }
      if (_canceled)
        throw new UserCancelException();
    }

    private static string Quote(string arg)
    {
      // A trailing backslash would escape the closing quote.
      return "\"" + (arg.EndsWith("\\") ? arg + "\\" : arg) + "\"";
    }
  }
}
