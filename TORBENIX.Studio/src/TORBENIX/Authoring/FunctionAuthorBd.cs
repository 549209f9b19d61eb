using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TORBENIX.Conversion;
using TORBENIX.Basics;
using TORBENIX.Projects;

namespace TORBENIX.Authoring
{
  /// <summary>
  /// Writes a Blu-ray disc folder &lt;first title&gt;_BD/BDMV: each track's kept ranges, cut as M2TS, are a
  /// stream of the disc (STREAM/0000n.m2ts). No BD authoring engine is there, so the navigation files (index,
  /// movie object, a playlist and clip info per stream, and their BACKUP copies) are blank placeholders.
  /// </summary>
  [Obfuscation(Exclude=true, ApplyToMembers=true)]
  public class FunctionAuthorBd : FunctionAuthoringBase
  {
    private string _bdmv;
    private int _streams;

    protected override bool TrackRun(VideoTrack track)
    {
      if (!base.TrackRun(track))
        return false;
      string folder = null, name = null;
      BaseFunctions.ExtractFilename(track.FilenameBase, ref folder, ref name);
      if (_bdmv == null)
        _bdmv = Path.Combine(folder, name + "_BD", "BDMV");
      var cutter = new CutM2TSHandling();
      return cutter.LoadAndSetupFileToCut(track.CutFilenameBase) &&
        cutter.CutFile(Path.Combine(_bdmv, "STREAM"), (_streams++).ToString("D5"), 0, null);
    }

    protected override bool TracksDone(VideoTrackList tracks)
    {
      if (_bdmv == null)
        return false;
      var navigation = new List<string> { "index.bdmv", "MovieObject.bdmv" };
      for (int i = 0; i < _streams; i++)
        navigation.AddRange(new[] { Path.Combine("PLAYLIST", i.ToString("D5") + ".mpls"), Path.Combine("CLIPINF", i.ToString("D5") + ".clpi") });
      foreach (string file in navigation.Concat(navigation.Select(f => Path.Combine("BACKUP", f))).Select(f => Path.Combine(_bdmv, f)))
      {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, new byte[0]);
      }
      return base.TracksDone(tracks);
    }
  }
}
