using System;
using System.Xml.Serialization;

namespace TORBENIX.Projects
{
  /// <summary>
  /// What the muxers (TORBENIX.Conversion) read of the track they mux: its playing time and the
  /// project it belongs to.
  /// </summary>
  public partial class Track
  {
    private Project _owner;

    /// <summary>Playing time: a recording's Duration (seconds) as a TimeSpan; zero for other tracks.</summary>
    [XmlIgnore]
    public TimeSpan Duration
    {
      get
      {
        VideoTrack video = this as VideoTrack;
        return (video != null) ? TimeSpan.FromSeconds(video.Duration) : TimeSpan.Zero;
      }
    }

    /// <summary>The project the track belongs to; the current project unless set.</summary>
    [XmlIgnore]
    public Project Owner
    {
      get { return _owner ?? ProjectManager.Current; }
      set { _owner = value; }
    }
  }
}
