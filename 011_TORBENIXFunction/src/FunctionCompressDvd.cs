using System;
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

      return true;
    }

    private void DoCompressDvd()
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(15754202);
#endif
    }
  }
}
