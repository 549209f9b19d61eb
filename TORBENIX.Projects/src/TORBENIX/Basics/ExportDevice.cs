using System;
using System.IO;

namespace TORBENIX.Basics
{
  /// <summary>
  /// The export device of the current settings: its drives and their free room.
  /// </summary>
  public class ExportDevice
  {
    private readonly string _root;

    public ExportDevice(string root)
    {
      _root = string.IsNullOrEmpty(root) ? Path.GetTempPath() : root;
    }

    /// <summary>
    /// The id of the drive (index in the drive list) that holds the path; -1 when none.
    /// </summary>
    public int StringToId(string path)
    {
      DriveInfo[] drives = DriveInfo.GetDrives();
      string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? _root : path);
      int best = -1;
      for (int i = 0; i < drives.Length; i++)
        if (full.StartsWith(drives[i].Name) && (best < 0 || drives[i].Name.Length > drives[best].Name.Length))
          best = i;
      return best;
    }

    public long AvailableMiB(int id)
    {
      DriveInfo[] drives = DriveInfo.GetDrives();
      try
      {
        return id >= 0 && id < drives.Length ? drives[id].AvailableFreeSpace / 1048576 : 0;
      }
      catch (IOException)
      {
        return 0;
      }
    }
  }

}
