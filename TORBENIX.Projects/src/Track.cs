using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace TORBENIX.Projects
{
  /// <summary>
  /// The other half of Track: what every track (video, audio, other) carries.
  /// </summary>
  public partial class Track
  {
    /// <summary>
    /// Bit rates of stretches of the stream, by byte offset.
    /// </summary>
    public class Chunk
    {
      public long Offset { get; set; }
      public int Bitrate { get; set; }
    }

    public class Chunks : List<Chunk>
    {
      /// <summary>The chunk that holds offset (the last starting at or before it), or an empty chunk.</summary>
      public Chunk GetChunkAtOffset(long offset)
      {
        return this.Where(c => c.Offset <= offset).OrderBy(c => c.Offset).LastOrDefault() ?? new Chunk();
      }
    }

    private string _language = string.Empty;
    private Chunks _chunkList = new Chunks();

    /// <summary>Name of the track's language.</summary>
    [XmlElement]
    public string Language
    {
      get { return _language; }
      set { _language = value ?? string.Empty; }
    }

    /// <summary>The main track of its kind in the recording.</summary>
    [XmlElement]
    public bool IsMain { get; set; }

    /// <summary>Number of the track in the source it came from.</summary>
    [XmlElement]
    public int OriginalTrackNumber { get; set; }

    [XmlElement]
    public bool ConstantBitrate { get; set; }

    [XmlElement]
    public int SampleRate { get; set; }

    [XmlIgnore]
    public Chunks ChunkList
    {
      get { return _chunkList; }
      set { _chunkList = value; }
    }

    /// <summary>The track has too many packets with invalid scrambling control flags.</summary>
    [XmlIgnore]
    public bool HasInvalidScramblingFlags
    {
      get { return HasTooManyInvalidScramblingControlFlag; }
    }

    public virtual object Clone()
    {
      return MemberwiseClone();
    }

    /// <summary>Orders tracks by PID.</summary>
    public virtual int CompareTo(object obj)
    {
      return PID.CompareTo(((Track)obj).PID);
    }
  }
}
