/*
 * AudioSilenceList is a list of silence spans that raises ItemsChanged after each change made
 * through its own Add, Insert, Clear, RemoveAt and Remove. These methods hide the List methods
 * rather than override them. As a result, calls made through a List<AudioSilence> or interface
 * reference change the list without raising the event. The event carries the affected item, or
 * null when no single item is known. AudioSilence is a BaseArea with a name, an image file and
 * play times, and it sorts as BaseArea does.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
    public class AudioSilenceList : List<AudioSilence>, ICloneable
    {
        /// <summary>
        /// Used to tell when the list has been changed
        /// </summary>
        public event EventHandler<GenericEventArgs<AudioSilence>> ItemsChanged;

        public void Add(AudioSilence item)
        {
            // The list changes first, so handlers already see the new contents.
            base.Add(item);
            RaiseItemsChanged(item);
        }

        public void Insert(int index, AudioSilence item)
        {
            base.Insert(index, item);
            RaiseItemsChanged(item);
        }

        public void Clear()
        {
            base.Clear();
            RaiseItemsChanged();
        }

        public void RemoveAt(int index)
        {
            base.RemoveAt(index);
            // The removed item is not kept, so handlers get null.
            RaiseItemsChanged();
        }

        public void Remove(AudioSilence item)
        {
            base.Remove(item);
            // The event fires even when the item was not in the list.
            RaiseItemsChanged(item);
        }

        public void RaiseItemsChanged()
        {
            // With no subscribers, nothing happens.
            if (ItemsChanged != null)
                ItemsChanged(this, new GenericEventArgs<AudioSilence>(null));
        }

        public void RaiseItemsChanged(AudioSilence item)
        {
            if (ItemsChanged != null)
                ItemsChanged(this, new GenericEventArgs<AudioSilence>(item));
        }

        public object Clone()
        {
            // The copy holds a clone of each entry but has no handlers, so its Add calls raise
            // nothing.
            AudioSilenceList newObject = new AudioSilenceList();
            foreach (AudioSilence entry in this)
                newObject.Add((AudioSilence)entry.Clone());
            return newObject;
        }

        public List<object> GetObjectList()
        {
            List<object> result = new List<object>();
            foreach (AudioSilence entry in this)
                result.Add(entry);
            return result;
        }

        /// <summary>
        /// Start, End, StartTime and EndTime come straight from each neutral area, in list order.
        /// </summary>
        public static AudioSilenceList GetAudioSilenceList(NeutralAreaList list)
        {
          // Each neutral area becomes a silence of the same span.
          AudioSilenceList result = new AudioSilenceList();
          foreach (BaseArea entry in list)
            result.Add(new AudioSilence { Start = entry.Start, End = entry.End, StartTime = entry.StartTime, EndTime = entry.EndTime });
          return result;
        }

        public AudioSilenceList()
        {
            
        }
    }

    /// <summary>
    /// Provides details about an AudioSilence list item
    /// </summary>
    public class AudioSilence : BaseArea, ICloneable, IComparable
    {
        string _name;
        string _imageFilename;

        public AudioSilence()
        {
            _name = string.Empty;
        }

        /// <summary>
        /// This makes a zero-length silence at one point. EndTime is taken from time.Clone(), not
        /// from time itself.
        /// </summary>
        public AudioSilence(long position, TORBENIX.Basics.Timestamp time)
        {
            Start = position;
            End = position;
            StartTime = time;
            EndTime = (TORBENIX.Basics.Timestamp)time.Clone();
            _name = string.Empty;
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>Play times (ms) of the silence on the cut-down time line.</summary>
        [XmlIgnore]
        public double PlayTimeFrom { get; set; }

        [XmlIgnore]
        public double PlayTimeTo { get; set; }

        [XmlAttribute]
        public string ImageFilename
        {
            get { return _imageFilename; }
            set { _imageFilename = value; }
        }

        public override string ToString()
        {
            return ToString(Message.StandardFormat);
        }

        public override string ToString(string format)
        {
            // A null or empty name drops the "name: " prefix, leaving just "start - end" in the
            // given format.
            return (string.IsNullOrEmpty(_name) ? "" : _name + ": ") + StartTime.ToString(format) + " - " + EndTime.ToString(format);
        }

        public override object Clone()
        {
            AudioSilence newObject = (AudioSilence)base.Clone();
            newObject._name = _name;
            newObject._imageFilename = _imageFilename;
            newObject.PlayTimeFrom = PlayTimeFrom;
            newObject.PlayTimeTo = PlayTimeTo;
            return newObject;
        }

        public int CompareTo(object obj)
        {
            // Ordering is left wholly to BaseArea.
            return base.CompareTo(obj);
        }
    }
}
