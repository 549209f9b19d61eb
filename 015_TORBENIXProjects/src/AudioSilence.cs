using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
    /// <summary>
    /// Changes are reported through ItemsChanged.
    /// </summary>
    public class AudioSilenceList : List<AudioSilence>, ICloneable
    {
        /// <summary>
        /// Used to tell when the list has been changed
        /// </summary>
        public event EventHandler<GenericEventArgs<AudioSilence>> ItemsChanged;

        /// <summary>
        /// These members hide List&lt;T&gt;'s non-virtual methods rather than override them. A call
        /// made through a List&lt;AudioSilence&gt; or IList reference reaches the base method and
        /// skips this class's version.
        /// </summary>
        public void Add(AudioSilence item)
        {
            throw new ApplicationException();
        }

        public void Insert(int index, AudioSilence item)
        {
            throw new ApplicationException();
        }

        public void Clear()
        {
            throw new ApplicationException();
        }

        public void RemoveAt(int index)
        {
            throw new ApplicationException();
        }

        public void Remove(AudioSilence item)
        {
            throw new ApplicationException();
        }

        /// <summary>
        /// The overload without an item is for changes, such as Clear, that involve no single
        /// silence.
        /// </summary>
        public void RaiseItemsChanged()
        {
            throw new ApplicationException();
        }

        public void RaiseItemsChanged(AudioSilence item)
        {
            throw new ApplicationException();
        }

        public object Clone()
        {
            throw new ApplicationException();
        }

        /// <summary>
        /// Returns the items typed as object, for callers that accept a List&lt;object&gt;.
        /// </summary>
        public List<object> GetObjectList()
        {
            throw new ApplicationException();
        }

        /// <summary>
        /// Builds a silence list from a NeutralAreaList.
        /// </summary>
        public static AudioSilenceList GetAudioSilenceList(NeutralAreaList list)
        {
          throw new ApplicationException();
        }

        public AudioSilenceList()
        {
            throw new ApplicationException();
        }
    }

    /// <summary>
    /// Provides details about an AudioSilence list item
    /// </summary>
    public class AudioSilence : BaseArea, ICloneable, IComparable
    {
        /// <summary>
        /// Name and ImageFilename are written as XML attributes, not child elements.
        /// </summary>
        string _name;
        string _imageFilename;

        public AudioSilence()
        {
            throw new ApplicationException();
        }

        /// <summary>
        /// The position is a long and is given together with its timestamp.
        /// </summary>
        public AudioSilence(long position, TORBENIX.Basics.Timestamp time)
        {
            throw new ApplicationException();
        }

        [XmlAttribute]
        public string Name
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        [XmlAttribute]
        public string ImageFilename
        {
            get { throw new ApplicationException(); }
            set { throw new ApplicationException(); }
        }

        public override string ToString()
        {
            throw new ApplicationException();
        }

        public override string ToString(string format)
        {
            throw new ApplicationException();
        }

        public override object Clone()
        {
            throw new ApplicationException();
        }

        /// <summary>
        /// IComparable lets List.Sort order the silences; the comparison takes object, so a
        /// different type can be passed in.
        /// </summary>
        public int CompareTo(object obj)
        {
            throw new ApplicationException();
        }
    }
}
