/*
 * Holds a project's audio tracks and adds PID lookups, an in-place sort by PID, a filter for
 * active tracks, a key string built from each track's type and language code, and a deep clone
 * that clones every track. Lookups scan from the front and stop at the first match, so with
 * duplicate PIDs the earliest track wins.
 */
using System;
using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class AudioTrackList : List<AudioTrack>, ICloneable
  {
    #region Methods (5) 

    // PUBLIC METHODS (5) 

    public bool Contains(long pid)
    {
      foreach (AudioTrack subTrack in this)
        if (subTrack.PID == pid)
          return true;
      return false;
    }

    public AudioTrack Get(long pid)
    {
      foreach (AudioTrack subTrack in this)
        if (subTrack.PID == pid)
          return subTrack;
      return null;
    }

    /// <summary>
    /// Bubble sort: each pass moves the largest remaining PID to the end, so pass i only compares
    /// the first n-i-1 pairs, and a pass with no swap ends the sort early. Equal PIDs are never
    /// swapped, so their order is kept.
    /// </summary>
    public void SortByPID()
    {
      int n = this.Count;
      for (int i = 0; i < n; i++)
      {
        bool found = false;
        for (int j = 0; j < n - (i + 1); j++)
        {
          if (this[j].PID > this[j + 1].PID)
          {
            AudioTrack tmpSubTrack = this[j];
            this[j] = this[j + 1];
            this[j + 1] = tmpSubTrack;
            found = true;
          }
        }
        if (!found)
          break;
      }
    }

    public AudioTrackList GetActiveTracks()
    {
      AudioTrackList result = new AudioTrackList();
      foreach (AudioTrack audioTrack in this)
        if (audioTrack.Active)
          result.Add(audioTrack);
      return result;
    }

    /// <summary>The list has tracks to make a key of.</summary>
    public bool HasKey
    {
      get { return Count > 0; }
    }

    /// <summary>Key of the audio set: type and language of each track.</summary>
    public string Key
    {
      get
      {
        List<string> parts = new List<string>();
        foreach (AudioTrack track in this)
          parts.Add(track.AudioType + ":" + track.LanguageCode);
        return string.Join(";", parts);
      }
    }

    public object Clone()
    {
      AudioTrackList newTrackList = new AudioTrackList();
      foreach (AudioTrack track in this)
        newTrackList.Add((AudioTrack)track.Clone());
      return newTrackList;
    }

    #endregion Methods
  }
}
