// Stand-ins for the devices the export jobs talk to (devices are not rebuilt): the TechniSat receivers and
// disks, other export devices and the receiver's live video. The checks look for the device's folders on the
// path given; no device is attached to this machine, so the device lists come back empty.
using System.Collections.Generic;
using System.IO;
using TORBENIX.Basics;
using TORBENIX.Function;
using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
  /// <summary>
  /// The receiver's live video: a recording can be scanned while no SDT is needed from it.
  /// </summary>
  public class VideoEvo
  {
    private static readonly VideoEvo _device = new VideoEvo();

    public static VideoEvo Device()
    {
      return _device;
    }

    /// <summary>
    /// Stand-in for the receiver: no receiver is attached, so no SDT is awaited and the table counts as there.
    /// </summary>
    public bool IsSdtTableAvailable()
    {
      return true;
    }
  }

  /// <summary>
  /// Writes a recording as TS for a TechniSat receiver (the receiver's recoder is a device; here the
  /// recording's kept ranges are written as TS). Mediaport and HDD export go through the receiver, and no
  /// receiver is attached: they fail.
  /// </summary>
  public class TechnisatMediaRecoding
  {
    public bool Export(VideoTrack track, string dest, string src, TechnisatExportMode mode, bool overwrite, ref int childPid)
    {
      if (mode != TechnisatExportMode.File)
        Logger.Instance.Error("No TechniSat receiver attached for the " + mode + " export.");
      if (mode != TechnisatExportMode.File || !File.Exists(src) || (!overwrite && File.Exists(dest)))
        return false;
      childPid = 0;
      var cutter = new CutTsHandling();
      return cutter.LoadAndSetupFileToCut(src) &&
        cutter.CutFile(Path.GetDirectoryName(dest), Path.GetFileNameWithoutExtension(dest), 0, null);
    }
  }

  public static class SnapHelper
  {
    /// <summary>SNAP runs on a TechniSat disk, which is marked by its SNAP folder.</summary>
    public static bool IsSnapRunning(string path)
    {
      return Directory.Exists(Path.Combine(path, "SNAP"));
    }

    public static bool RecordVideoInfo(int id, string fileName)
    {
      return false;
    }
  }

  /// <summary>A TechniSat disk: a folder with the receiver's "TechniSat" folder.</summary>
  public class TechnisatPresent
  {
    public bool Check(string path, bool createFolderStructure)
    {
      string folder = Path.Combine(path, "TechniSat");
      if (createFolderStructure && Directory.Exists(path))
        Directory.CreateDirectory(folder);
      return Directory.Exists(folder);
    }
  }

  /// <summary>The devices of a list that can take a TechniSat export (none is attached).</summary>
  public class TechnisatMediaExportPresent
  {
    private readonly List<int> _devices;

    public TechnisatMediaExportPresent(List<int> devices)
    {
      _devices = devices;
    }

    public List<int> Check()
    {
      return Check(true);
    }

    public List<int> Check(bool mediaport)
    {
      return new List<int>();
    }
  }

  /// <summary>The devices of a list that have another export way (none is attached).</summary>
  public class AlternativeExportPresent
  {
    private readonly List<int> _devices;

    public AlternativeExportPresent(List<int> devices)
    {
      _devices = devices;
    }

    public List<int> Check()
    {
      return new List<int>();
    }
  }
}
