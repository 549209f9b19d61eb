using System;
using System.Collections.Generic;
using System.Diagnostics;
using TORBENIX.Conversion;
using TORBENIX.Basics;
using TORBENIX.Gui;
using System.Windows.Forms;
using TORBENIX.Projects;

#if PROTECT
using PvLogiciels.dotNetProtector.Runtime;
#endif

namespace TORBENIX.Function
{
  public class FunctionBase : ITorbenixProcess
  {
    protected bool ShowTrackSetupLog { get; set; }

    TorbenixProcessStatus _status;
    string _statusMsg;
    protected bool _canceled;
    protected bool _skipThisTrack;
    
    protected int _curChildProcessId;

    protected IProgress _progessInterface;
    protected CutBase _cutBase;
    protected DeviceHandling _handling;
    protected double _process; //Counts where the process is if several files exist. 

    protected int _numberOfTracks;
    protected int _currentTrackNumber;

    protected List<long> _pidList;

    #region Functions called by Derived
    public void Start(params object[] parameter)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(0);
#endif
      try
      {
        if (!ReadParameter(parameter))
          throw new ArgumentNullException("ReadParameter");

        _cutBase = new CutBase();
        if (!(_handling = new DeviceHandling(_cutBase)).Open(CutHandlingType.byPosition,
          Settings.DestinationHash))
        {
          throw new InvalidOperationException("Device Handling could not be opened.");
        }

        // Get progress interface if Device handling is valid
        _progessInterface = _handling.ProgessInterface();

        // A canceled job ends as Canceled, a track loop that stops early as Failed, not Done.
        bool tracksDone = TracksRun((VideoTrackList)_progessInterface.Tracks);
        if (_canceled)
          throw new UserCancelException();
        if (!tracksDone)
          throw new InvalidOperationException("TracksRun");

        SetStatusMsg(Settings.Language().Translate("Export_done"));
        _process = 1.0;
        _status = TorbenixProcessStatus.Done;
      }
      catch (CoCutException coexc)
      {
        if (coexc.Source.Contains("AVCutLib") || coexc.Source.Contains("CoCut"))
        {
          if (Settings.AppoLogNeeded)
            Logger.Instance.Error("Error while loading CoCut! Please start CoCut manually!");

          if (Settings.AppoErrorBox)
            Helper.DoSome("OnFunctionFailed", "");
        }
        _status = TorbenixProcessStatus.Failed;
      }
      catch (UserCancelException)
      {
        _canceled = true;
        _status = TorbenixProcessStatus.Canceled;
      }
      catch
      {
        _status = TorbenixProcessStatus.Failed;
      }
      finally
      {
        if (_handling != null && !_canceled)
        {
          SetStatusMsg(Settings.Language().Translate("Done_Closing_Files"));
          _handling.Close();
          SetStatusMsg(Settings.Language().Translate("Export_done"));
        }
      }
    }

    protected void SetStatusMsg(string status)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(2);
#endif
      _statusMsg = status;
    }

    #endregion

    #region Functions called by upper function

    public void Cancel()
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(4);
#endif
      _canceled = true;
      if (_curChildProcessId != 0)
      {
        SoftwareDecoderProtected.Cancel(_curChildProcessId);
      }
    }

    public double Progress()
    {
      return _progessInterface != null ?  
        (double)_currentTrackNumber / _progessInterface.Tracks.Count : 0;
    }

    public double ProgressRate()
    {
      double ret = 0.0;
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(7);
#endif
      try
      {
        // if we queried a sub process which counts between [0,1], we 
        // have to calculate the overall progress count with the issue, that we have several sub processes
        if (_curChildProcessId != 0)
        {
          _process = Settings.Instance().GetProgress(_curChildProcessId);
        }
        if (_progessInterface != null)
        {
          int trackCount = _progessInterface.Tracks.Count;
          if (trackCount > 0)
            ret = (_process + _currentTrackNumber - 1) / trackCount;
        }
      }
      catch { }

      return ret;
    }

    public TorbenixProcessStatus Status()
    {
      return _status;
    }

    public string StatusMsg()
    {
      return _statusMsg;
    }

    public virtual object ReturnValue()
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(9);
#endif
      return null;
    }

    public void TryToPause()
    {
      ChildTryToPause();
    }

    public void TryToResume()
    {
      ChildTryToResume();
    }

    #endregion

    #region Functions and operations called by Derived for overriding
    /// <summary>
    /// Called for reading parameters for functions. Override if you need to read parameters passed to function.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns></returns>
    protected virtual bool ReadParameter(params object[] parameter)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(20);
#endif
      return true;
    }

    protected virtual bool TracksSetup(VideoTrackList tracks)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(21);
#endif
      return true;
    }

    protected virtual bool TrackSetup(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(22);
#endif
      return true;
    }

    protected virtual bool TracksRun(VideoTrackList tracks)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(23);
#endif
      if (!TracksSetup(tracks))
        return false;

      _numberOfTracks = tracks.Count;
      foreach (VideoTrack track in tracks)
      {
        if (_canceled)
          throw new UserCancelException();
        ++_currentTrackNumber;
        SetStatusMsg("");

        _cutBase.CleanUp();

        if (ShowTrackSetupLog)
          Logger.Instance.Info(track.FilenameBase);

        _skipThisTrack = false;
        if (!TrackSetup(track))
          return false;

        if (_skipThisTrack)
          continue;

        if (track.ByteOffsets.Count <= 0)
        {
          Logger.Instance.Error("Did find no reference points inside your source file. Processing this file failed.");
          continue;           
        }

        // Return if not all functions on the track could be finished
        if (!TrackRun(track))
          return false;

        if (!TrackDone(track))
          return false;

        //Reset progress after every finished track
        _process = 0;
      }

      return TracksDone(tracks);
    }

    protected virtual bool TrackRun(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(24);
#endif
      //Reset progress when starting new track
      _process = 0;
      return true;
    }

    protected virtual bool TrackDone(VideoTrack track)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(25);
#endif
      return true;
    }

    protected virtual bool TracksDone(VideoTrackList tracks)
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(26);
#endif
      return true;
    }

#endregion
    protected SchedulerPrio ThreadPrioHelper()
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(27);
#endif
      switch (LifeTimeHelper.ThreadPriority())
      {
        case ProcessPriorityClass.RealTime:
          return SchedulerPrio.RealTime;
        case ProcessPriorityClass.High:
          return SchedulerPrio.High;
        case ProcessPriorityClass.Normal:
          return SchedulerPrio.Normal;
        case ProcessPriorityClass.BelowNormal:
          return SchedulerPrio.Normal;
      }
      return SchedulerPrio.Low;
    }

    protected virtual void ChildTryToPause()
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(28);
#endif
    }

    protected virtual void ChildTryToResume()
    {
#if PROTECT
      WhiteBoxProtection.ExecutedMethod(29);
#endif
    }
  }
}
