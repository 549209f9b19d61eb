/*
 * Builds the complement of a track's neutral areas across the file, from position 0 to the file
 * size. An unready track gives an empty list, and a track without neutral areas gives one area
 * over the whole file.
 */
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public partial class NeutralAreaList : BaseAreaList<BaseArea, NeutralAreaList>
  {
    public static NeutralAreaList GetReversedCutList(VideoTrack track)
    {
      NeutralAreaList result = new NeutralAreaList();
      if (track.Ready)
      {
        if (track.NeutralAreas.Count == 0)
        {
          result.Add(new BaseArea(){Start = 0, StartTime = new Timestamp(0){Precision = 10}, End = track.FileSize, EndTime = Timestamp.Parse(track.FileSize) });
        }
        else
        {
          if (track.NeutralAreas[0].Start > 0)
          {
            result.Add(new BaseArea() { Start = 0, StartTime = new Timestamp(0) { Precision = 10 }, End = track.NeutralAreas[0].Start, EndTime = Timestamp.Parse(track.NeutralAreas[0].Start) });
          }
          // Expects neutral areas sorted and non-overlapping: each gap runs from one area's End to
          // the next one's Start. Example: size 1000 with neutral 100–200 and 500–600 gives 0–100,
          // 200–500 and 600–1000.
          for (int cnt = 0; cnt < track.NeutralAreas.Count - 1; cnt++)
            result.Add(new BaseArea() { Start = track.NeutralAreas[cnt].End, StartTime = Timestamp.Parse(track.NeutralAreas[cnt].End), End = track.NeutralAreas[cnt + 1].Start, EndTime = Timestamp.Parse(track.NeutralAreas[cnt + 1].Start) });
          if (track.NeutralAreas[track.NeutralAreas.Count - 1].End < track.FileSize)
          {
            result.Add(new BaseArea() { Start = track.NeutralAreas[track.NeutralAreas.Count - 1].End, StartTime = Timestamp.Parse(track.NeutralAreas[track.NeutralAreas.Count - 1].End), End = track.FileSize, EndTime = Timestamp.Parse(track.FileSize) });
          }
        }
      }
      return result;
    }
  }
}
