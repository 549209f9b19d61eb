namespace TORBENIX.Projects
{
  /// <summary>
  /// The media sub type of a track's stream (TORBENIX.Basics.Formats: Mpeg2FormatInfo, H264FormatInfo),
  /// from which TORBENIX.TS picks the frame checker.
  /// </summary>
  public partial class Track
  {
    public string MediaSubType { get; set; }
  }
}
