/*
 * Holds OtherTrack items with PID lookups that return the first match, checks for teletext,
 * subtitle and Bluray subtitle tracks, and a clone that clones each track. The checks test the
 * runtime type with "is", so subclasses of those track types also count.
 */
using System;
using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class OtherTrackList : List<OtherTrack>, ICloneable
  {
    #region Methods (3) 

    // PUBLIC METHODS (3) 

    public bool Contains(long pid)
    {
      foreach (OtherTrack subTrack in this)
        if (subTrack.PID == pid)
          return true;
      return false;
    }

    public OtherTrack Get(long pid)
    {
      foreach (OtherTrack subTrack in this)
        if (subTrack.PID == pid)
          return subTrack;
      return null;
    }

    public bool HasTeletext
    {
      get { return Exists(t => t is TeletextTrack); }
    }

    public bool HasSubtitles
    {
      get { return Exists(t => t is SubtitleTrack); }
    }

    public bool HasBdSubtitles
    {
      get { return Exists(t => t is BdSubtitleTrack); }
    }

    public object Clone()
    {
      OtherTrackList newTrackList = new OtherTrackList();
      foreach (OtherTrack track in this)
        newTrackList.Add((OtherTrack)track.Clone());
      return newTrackList; 
    }
    #endregion Methods
  }
}
