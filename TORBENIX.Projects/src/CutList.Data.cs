namespace TORBENIX.Projects
{
  /// <summary>
  /// The other half of CutList.
  /// </summary>
  public partial class CutList
  {
    /// <summary>Number of video tracks in the recording the cuts belong to (0 when unknown).</summary>
    public long ContainsMultipleVideoTracks
    {
      get { return _parentVideoTrack == null ? 0 : _parentVideoTrack.ContainsMultipleVideoTracks; }
    }
  }
}
