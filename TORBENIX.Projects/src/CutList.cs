/*
 * Cut list whose Duration sums each area's EndTime minus StartTime, with helpers that build cuts
 * from neutral areas. The reversed list is the parts of a track lying between its neutral areas.
 */
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public partial class CutList : BaseAreaList<CutArea, CutList>
  {
    public Timestamp Duration
    {
      get
      {
        Timestamp totalTime = new Timestamp(0);
        foreach ( CutArea area in this )
        {
          totalTime = totalTime + area.Duration;
        }
        return totalTime;
      }
    }

    #region Static functions

    public static CutList GetReversedCutList(VideoTrack track)
		{
      return GetCutList(NeutralAreaList.GetReversedCutList(track));
    }

		public static CutList GetCutList(NeutralAreaList list)
		{
			CutList result = new CutList();
			foreach (var entry in list)
			{
				result.Add(new CutArea()
				{
					Start = entry.Start,
					End = entry.End,
					StartTime = entry.StartTime,
					EndTime = entry.EndTime,
				});
			}
			return result;
		}

    public static int FindIndexReversedCutList(CutArea area, VideoTrack track)
    {
      CutList list = GetReversedCutList(track);
      for (int cnt = 0; cnt < list.Count; cnt++)
      {
        // An area matches the first reversed cut holding its start (both ends inclusive) or its
        // end (end exclusive); -1 when no cut matches.
        if ((area.Start >= list[cnt].Start) && (area.Start <= list[cnt].End))
          return cnt;
        if ((area.End >= list[cnt].Start) && (area.End < list[cnt].End))
          return cnt;
      }
      return -1;
    }

    #endregion
  }
}
