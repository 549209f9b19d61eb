using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Soldevik;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Projects;

namespace TORBENIX.Authoring
{
  /// <summary>
  /// Authors a DVD folder: each track's kept ranges become an MPEG-PS title (CutMpegPs) in the output
  /// folder, then the DVD library (Soldevik.AuthorDvd) authors the titles from a script into the disc
  /// folder &lt;first title&gt;_DVD beside them. The library's progress is the job's; Cancel aborts it.
  /// </summary>
  [Obfuscation(Exclude=true, ApplyToMembers=true)]
  public class FunctionAuthorDvd : FunctionAuthoringBase
  {
    private const int StatusDone = 2, StatusAborted = 3;

    private readonly List<string> _titles = new List<string>();
    private string _discFolder;

    protected override bool TrackRun(VideoTrack track)
    {
      if (!base.TrackRun(track))
        return false;
      string folder = null, name = null;
      BaseFunctions.ExtractFilename(track.FilenameBase, ref folder, ref name);
      if (!new CutMpegPs().CutMpegPsFile(track, folder, name, _progessInterface, _currentTrackNumber, _numberOfTracks))
        return false;
      _titles.Add(Path.Combine(folder, name + ".mpg"));
      if (_discFolder == null)
        _discFolder = Path.Combine(folder, name + "_DVD");
      return true;
    }

    /// <summary>
    /// The disc folder authored.
    /// </summary>
    public override object ReturnValue()
    {
      return _discFolder;
    }

    protected override bool TracksDone(VideoTrackList tracks)
    {
      if (_titles.Count == 0)
        return false;
      string script = _discFolder + ".txt";
      var lines = new List<string> { "OUTPUT=" + _discFolder };
      _titles.ForEach(t => lines.Add("VOB=" + t));
      File.WriteAllLines(script, lines);

      var author = new Thread(() => AuthorDvd.fuAuthor_Script_VB(IntPtr.Zero, script));
      author.Start();
      while (!author.Join(100))
      {
        _process = AuthorDvd.fuProgress() / 100.0;
        if (_canceled)
          AuthorDvd.fuAbort_VB();
      }
      int status = AuthorDvd.fuStatus();
      if (status == StatusAborted)
        throw new UserCancelException();
      return status == StatusDone && base.TracksDone(tracks);
    }
  }
}
