/*
 * Generic area list that normalizes each added or inserted area, raises ItemsChanged after every
 * change and marks the parent video track's UI dirty when a parent is set. L names the concrete
 * list type so static helpers such as OfCutList can return it. The members are hidden with new, so
 * calls made through a List<T> reference skip the normalizing, the events and the dirty marking.
 */
using System;
using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
	public class BaseAreaList<T, L> : List<T>, ICloneable
    where T : BaseArea, new()
    where L : BaseAreaList<T, L>, new()
  {
    /// <summary>
    /// Null for lists built without a parent, such as clones; SetUIDirty then does nothing.
    /// </summary>
    internal VideoTrack _parentVideoTrack;

    #region Private methods

    private void SetUIDirty()
    {
      if (_parentVideoTrack != null)
        _parentVideoTrack.SetUIDirty();
    }
    #endregion

    #region Constructor

    public BaseAreaList()
    {
    }

    public BaseAreaList(VideoTrack parentVideo)
    {
      _parentVideoTrack = parentVideo;
    }

    /// <summary>
    /// Normalize resets StartTime and EndTime from Start and End before storing, so times set by
    /// the caller are replaced.
    /// </summary>
    public new void Add(T item)
    {
      item.Normalize();
      base.Add(item);
      RaiseItemsChanged(item);
      SetUIDirty();
    }

    public new void Insert(int index, T item)
    {
      item.Normalize();
      base.Insert(index, item);
      SetUIDirty();
      RaiseItemsChanged(item);
    }

    public new void Clear()
    {
      base.Clear();
      RaiseItemsChanged();
      SetUIDirty();
    }

    public new void RemoveAt(int index)
    {
      T item = this[index];
      base.RemoveAt(index);
      SetUIDirty();
      RaiseItemsChanged(item);
    }

    public new void Remove(T item)
    {
      base.Remove(item);
      RaiseItemsChanged(item);
      SetUIDirty();
    }

    public void RaiseItemsChanged()
    {
      if (ItemsChanged != null)
        ItemsChanged(this, new GenericEventArgs<T>(null));
    }

    public void RaiseItemsChanged(T item)
    {
      if (ItemsChanged != null)
        ItemsChanged(this, new GenericEventArgs<T>(item));
    }
    
    #endregion

    #region ICloneable methods

    public event EventHandler<GenericEventArgs<T>> ItemsChanged;

    public object Clone()
    {
      BaseAreaList<T, L> newObject = new BaseAreaList<T, L>(null);
      foreach (T localEntry in this)
      {
        newObject.Add((T)localEntry.Clone());
      }
      return newObject;
    }

    #endregion

		#region Utilities

    /// <summary>
    /// Walks backwards so removals don't shift indexes still to be visited; areas with Length 0 or
    /// 1 are dropped, each raising its event.
    /// </summary>
    public void RemoveEmptyAreas()
    {
      for (int cnt = Count - 1; cnt >= 0; cnt--)
      {
        if (this[cnt].Length <= 1)
          RemoveAt(cnt);
      }
    }

    public List<object> GetObjectList()
    {
      List<object> result = new List<object>();
      foreach (T entry in this)
        result.Add(entry);
      return result;
    }

    /// <summary>
    /// The areas that lie in kept parts of the cut list, moved onto the cut-down time line.
    /// </summary>
    public static L OfCutList(L areas, CutList cuts)
    {
      L result = new L();
      if (areas == null)
        return result;
      result._parentVideoTrack = areas._parentVideoTrack;
      long offset = 0;
      foreach (CutArea cut in cuts)
      {
        foreach (T area in areas)
        {
          // Keeps only the part of each area inside the cut and shifts it by the summed lengths of
          // earlier cuts. Example: cuts 100–200 and 500–600, area 150–550: the first cut gives
          // 50–100, offset becomes 100, the second gives 100–150.
          if (area.End > cut.Start && area.Start < cut.End)
          {
            T moved = (T)area.Clone();
            moved.Start = Math.Max(area.Start, cut.Start) - cut.Start + offset;
            moved.End = Math.Min(area.End, cut.End) - cut.Start + offset;
            result.Add(moved);
          }
        }
        offset += cut.Length;
      }
      return result;
    }

		#endregion
	}
}
