using System;
using System.IO;
using System.Reflection;

namespace TORBENIX.Basics
{
  /// <summary>
  /// File helpers of the services: the program folder, folder creation and the data files built into the program.
  /// </summary>
  public static class Device
  {
    public static string AppPath
    {
      get { return AppDomain.CurrentDomain.BaseDirectory; }
    }

    public static void MakeSureDirectoryPathExists(string path)
    {
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
    }

    public static void MakeSureFileDirectorysExists(string filename)
    {
      string folder = Path.GetDirectoryName(filename);
      if (!string.IsNullOrEmpty(folder))
      {
        MakeSureDirectoryPathExists(folder);
      }
    }

    /// <summary>
    /// Reads a text file built into the program, named by its pack URI ("pack://application:,,,/res/Device.cft"
    /// is the resource "res/Device.cft" of this library).
    /// </summary>
    public static string ReadEmbeddedResource(string packUri)
    {
      string name = packUri.Substring(packUri.IndexOf(",,,/", StringComparison.Ordinal) + 4);
      Assembly assembly = typeof(Device).Assembly;
      using (Stream stream = assembly.GetManifestResourceStream(name))
      {
        if (stream == null)
        {
          throw new FileNotFoundException("Resource not found", packUri);
        }
        using (StreamReader reader = new StreamReader(stream))
        {
          return reader.ReadToEnd();
        }
      }
    }
  }
}
