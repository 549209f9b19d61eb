/*
 * Chapter list that raises ItemsChanged after every add, insert, remove or clear, with time
 * lookups, sorted insertion and a conversion from neutral areas. The event carries the affected
 * chapter, or null for Clear and RemoveAt. Calls made through a List<Chapter> reference raise no
 * event.
 */
using System;
using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class ChapterList : List<Chapter>, ICloneable
  {
    #region ICloneable methods

    public new void Add(Chapter item)
    {
      base.Add(item);
      RaiseItemsChanged(item);
    }

    public new void Insert(int index, Chapter item)
    {
      base.Insert(index, item);
      RaiseItemsChanged(item);
    }

    public new void Clear()
    {
      base.Clear();
      RaiseItemsChanged();
    }

    public new void RemoveAt(int index)
    {
      base.RemoveAt(index);
      RaiseItemsChanged();
    }

    public new void Remove(Chapter item)
    {
      base.Remove(item);
      RaiseItemsChanged(item);
    }

    public void RaiseItemsChanged()
    {
      if (ItemsChanged != null)
        ItemsChanged(this, new GenericEventArgs<Chapter>(null));
    }

    public void RaiseItemsChanged(Chapter item)
    {
      if (ItemsChanged != null)
        ItemsChanged(this, new GenericEventArgs<Chapter>(item));
    }

    #endregion

    public event EventHandler<GenericEventArgs<Chapter>> ItemsChanged;

    public object Clone()
    {
      ChapterList newObject = new ChapterList();
      foreach (Chapter localEntry in this)
      {
        newObject.Add((Chapter)localEntry.Clone());
      }
      return newObject;
    }

    public List<object> GetObjectList()
    {
      List<object> result = new List<object>();
      foreach (Chapter entry in this)
        result.Add(entry);
      return result;
    }

    /// <summary>A chapter starts at this time.</summary>
    public bool ContainsTime(Timestamp time)
    {
      // Matches exact Ticks only; chapters without a StartTime are skipped.
      return Exists(c => c.StartTime != null && c.StartTime.Ticks == time.Ticks);
    }

    /// <summary>Adds a chapter at the time, before the first chapter that starts later.</summary>
    public void AddSortedByTime(Timestamp time, string title)
    {
      // Start is set to the time in milliseconds, and Name and NameChapter both get the title.
      Chapter chapter = new Chapter(time.TotalMSeconds, time) { Name = title, NameChapter = title };
      // Inserting before the first strictly later chapter puts the new one after any with an equal
      // time; with none later, FindIndex gives -1 and it is appended.
      int index = FindIndex(c => c.StartTime != null && c.StartTime.Ticks > time.Ticks);
      if (index < 0)
        Add(chapter);
      else
        Insert(index, chapter);
    }

		public static ChapterList GetChapterList(NeutralAreaList list)
		{
			ChapterList result = new ChapterList();
			int cnt = 0;
			foreach (var entry in list)
			{
				// Areas starting at 0 are skipped without advancing the counter, so names stay
				// consecutive: starts 0, 900 and 1800 give "Chapter 01" at 900 and "Chapter 02" at
				// 1800.
				if (entry.Start != 0)
				{
					Chapter tmp = new Chapter()
					{
						Start = entry.Start,
						End = entry.Start,
						StartTime = Timestamp.Parse(entry.Start),
						EndTime = Timestamp.Parse(entry.Start),
            Name = string.Format("Chapter {0:00}", cnt + 1),
            NameChapter = string.Format("Chapter {0:00}", cnt + 1),
					};
					result.Add(tmp);
					cnt++;
				}
			}
			return result;
		}
	}
}
