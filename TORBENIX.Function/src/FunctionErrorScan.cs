/*
 * Scans each track's stream for errors and stores the resulting hints and error areas on the
 * track. TrackSetup takes a scheduler id and lowers the priority when the process runs at
 * AboveNormal or higher. TrackRun reads the stream block by block with a reader that records
 * hints, then turns them into areas and shifts, colours and sorts them. It repeats the scan while
 * the derived minimum cut-area length keeps changing, and normalises the scheduler at the end.
 * Pause and resume lower or restore the priority depending on whether the device's SDT table is
 * available.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TORBENIX.Conversion;
using TORBENIX.Basics;
using TORBENIX.Gui;
using PvLogiciels.dotNetProtector.Runtime;
using TORBENIX.Projects;

namespace TORBENIX.Function
{
  class FunctionErrorScan : FunctionBase
  {
    private int schedularId;

    protected override bool TracksSetup(VideoTrackList tracks)
    {
      WhiteBoxProtection.ExecutedMethod(15754266);
      return true;
    }
    protected override bool TrackSetup(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(15754262);
      // The id is kept in a field because TrackRun, ChildTryToPause and ChildTryToResume lower or
      // normalise the same scheduler entry.
      schedularId = LifeTimeHelper.KeepMeReasonable();
      if (LifeTimeHelper.ThreadPriority() >= ProcessPriorityClass.AboveNormal)
      {
        LifeTimeHelper.TempSchedulerLowering(schedularId);
      }

      return base.TrackSetup(track);
    }
    protected override bool TrackRun(VideoTrack track)
    {
      WhiteBoxProtection.ExecutedMethod(15754263);
      bool ret = true;

      List<ErrorArea> lastChanceErrors = new List<ErrorArea>();
      // Starts at int.MaxValue, so the first pass always runs and stores its results.
      int errSearchLastSec = int.MaxValue;
      int lastArea = 0;

      while (errSearchLastSec >= Settings.ErrorScanMinErrorLength)
      {
        ErrorHintList errorHints = new ErrorHintList();
        var br = track.CreateReader();
        br.Hints = errorHints; // the reader notes the errors it passes

        long percentStart = 0;
        bool endTimeFound = false;
        long p;
        while ((p = br.BaseStreamPosition) < br.MaxBaseStream)
        {
          // percentStart rises by at most one per block: with MaxBaseStream 1000 and position 100,
          // 100*80/1000 = 8 > 4, so it becomes 1.
          if ((p * 80 / br.MaxBaseStream) > percentStart + 4)
          {
            ++percentStart;
          }
          // Reads 0xc0 plus 47 bytes, 239 in all, then skips that count plus 0xbc, which is 427
          // bytes after a full read; a short read near the end skips less.
          byte[] header = br.ReadBytes(0xc0 + 4 + 7 + 2 + 2 + 2 + 4 + 4 + 2 + 4 + 4 + 4 + 4 + 4);
          br.BaseStreamSkip(header.Length + 0xbc);
          // With ErrorScanOnlyCutRange, reading stops at the last play time. Only then are error
          // areas built below; without it, once the whole file is read.
          if (br.Timecode >= track.PlayTimeLast && Settings.ErrorScanOnlyCutRange)
          {
            endTimeFound = true;
            break;
          }


          // percentStart never drops below 0, so (80 - percentStart) / 62 is at most 1 and the
          // clamp sets skips to 4.
          int skips = (int)((80 - percentStart) / (80 - 18));
          if (skips < 4)
            skips = 4;

          long tempHintsCount = 0;
          // While the SDT table is unavailable, TimeOutHelper is called up to skips times per
          // block. The waiting stops early once the latest hint is an error within three times
          // ErrorScanMinErrorLength of the current timecode: with a length of 2000, an error at
          // 10000 stops it until the reader passes 16000.
          while (!VideoEvo.Device().IsSdtTableAvailable() && tempHintsCount < skips)
          {
            var lastHint = errorHints.Last();
            ++tempHintsCount;

            // If we found an error range
            if (lastHint != null && lastHint.Hint != ErrorHintList.HintType.ActualTime)
            {
              // and the error range is closer to the cut range
              if (lastHint.Timecode + (long)(Settings.ErrorScanMinErrorLength * 3.0) >
                br.Timecode)
              {
                break;
              }
            }
            BaseFunctions.TimeOutHelper(1000, "Strange...");
          }
        }

        br.Close();
        // With ErrorScanOnlyCutRange, if the end time was never reached, no areas are generated and
        // the retry loop ends with the track's error lists unchanged. Without it the whole file was read.
        if (!endTimeFound && Settings.ErrorScanOnlyCutRange)
        {
          // Exit while loop
          break;
        }


        // Areas are generated only between the track's first and last play times.
        List<ErrorArea> errors = errorHints.GenerateErrorAreas(track.PlayTimeFirst, track.PlayTimeLast);

        // Start and end times are moved by PlayTimeFirst − PlayTimeBegin.
        foreach (ErrorArea area in errors)
        {
          area.StartTime += track.PlayTimeFirst - track.PlayTimeBegin;
          area.EndTime += track.PlayTimeFirst - track.PlayTimeBegin;
        }


        TimeCodeList timeLineList = new TimeCodeList(track.CutList);
          foreach (ErrorArea errOrg in errors)
          {
            // Only areas that overlap the original play range are coloured and made relative; the
            // others keep their absolute times but stay in the list.
            if (errOrg.StartTime < track.PlayTimeOriginalLast &&
                errOrg.EndTime > track.PlayTimeOriginalFirst)
            {


              double pxPos = BaseFunctions.ReverseTimeCode(errOrg.StartTime, track.PlayTimeFirst,
                                                           track.PlayTimeLast - track.PlayTimeFirst);
              // The hue is half of the reverse-mapped position of the area's start within the play
              // range.
              float hue = (float)pxPos / 2;

              System.Drawing.Color bgcolor = Helper.FromAhslToColor(hue, 1.0f, 1.0f);

              // The comment keeps the absolute start as text, taken before the start is made
              // relative: 65000 with an original first time of 5000 becomes a start of 60000.
              errOrg.comment = TORBENIX.Basics.BaseFunctions.MillisecondToTimeString(errOrg.StartTime);

              errOrg.StartTime -= (int)track.PlayTimeOriginalFirst;
              errOrg.EndTime -= (int)track.PlayTimeOriginalFirst;
              errOrg.Color = TORBENIX.Projects.Color.FromName(bgcolor.Name);
            }
          }


        errors.Sort((x, y) => x.StartTime.CompareTo(y.StartTime));

        // Counts the play areas across the full time range; this count bounds the minimum-length
        // search below.
        lastArea = timeLineList.PlaytimeAreaCount(0, UInt32.MaxValue);
        // With a minimum length of 0 this list stays empty, so the track gets an empty
        // ErrorAreaList.
        if (Settings.ErrorScanMinErrorLength != 0)
        {
          lastChanceErrors.Clear();
          lastChanceErrors.AddRange(errors);
        }

        // The value is never below ErrorScanMinErrorLength, so the while condition stays true and
        // the loop ends only at a break. With a minimum of 1000 and a shortest area of 5000, the
        // value is 4000. track.CutList and the settings are read again each pass, so unchanged
        // inputs give the same value and end the loop after the second pass.
        var localErrSearchLastSec = Math.Max(Settings.ErrorScanMinErrorLength,
          timeLineList.PlaytimeAreaMinLength(Helper.DecideWhichCutAreaUse(Settings.ErrorScanMinErrorLength), lastArea) - Settings.ErrorScanMinErrorLength);
        // This break comes before the store below, so the track keeps the results of the previous
        // pass.
        if (errSearchLastSec == localErrSearchLastSec)
          break;
        else
          errSearchLastSec = localErrSearchLastSec;

        track.ErrorHints = errorHints;
        // A copy, so that a later pass refilling lastChanceErrors leaves the stored areas as they are.
        track.ErrorAreaList = new List<ErrorArea>(lastChanceErrors);


        // relocate scheduler
        if (LifeTimeHelper.ReCheckPriorityRequired())
          LifeTimeHelper.TempSchedulerLowering(schedularId);
      }
      // Restores the scheduler whichever break ended the loop.
      LifeTimeHelper.TempSchedulerNormalised(schedularId);
      return ret;
    }
    protected override void ChildTryToPause()
    {
      WhiteBoxProtection.ExecutedMethod(15754265);
      // Pause lowers the priority only while the SDT table is unavailable; resume normalises it
      // only while the table is available.
      if(LifeTimeHelper.ThreadPriority() >= ProcessPriorityClass.AboveNormal && !VideoEvo.Device().IsSdtTableAvailable())
        LifeTimeHelper.TempSchedulerLowering(schedularId);

    }
    protected override void ChildTryToResume()
    {
      WhiteBoxProtection.ExecutedMethod(15754266);
      if (LifeTimeHelper.ThreadPriority() >= ProcessPriorityClass.AboveNormal && VideoEvo.Device().IsSdtTableAvailable())
        LifeTimeHelper.TempSchedulerNormalised(schedularId);
    }
  }
}
