using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TORBENIX.Projects;

namespace TORBENIX.Basics
{
  /// <summary>
  /// File helpers of the project model: JSON objects and copying of project files.
  /// </summary>
  public static partial class Helper
  {
    /// <summary>
    /// Stores what the model marks for serialization: members with [XmlIgnore] stay out.
    /// </summary>
    private class XmlAwareContractResolver : DefaultContractResolver
    {
      protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
      {
        JsonProperty property = base.CreateProperty(member, memberSerialization);
        if (member.GetCustomAttribute<XmlIgnoreAttribute>() != null)
          property.Ignored = true;
        return property;
      }
    }

    private static JsonSerializerSettings JsonSettings
    {
      get
      {
        return new JsonSerializerSettings
        {
          ContractResolver = new XmlAwareContractResolver(),
          ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
          Formatting = Formatting.Indented
        };
      }
    }

    /// <summary>
    /// Reads an object from a JSON file; a missing file gives a new, empty object.
    /// </summary>
    public static T ReadObject<T>(string path)
    {
      if (!File.Exists(path))
        return Activator.CreateInstance<T>();
      return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), JsonSettings);
    }

    public static void WriteObject(object obj, string path)
    {
      string dir = Path.GetDirectoryName(path);
      if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
        Directory.CreateDirectory(dir);
      File.WriteAllText(path, JsonConvert.SerializeObject(obj, JsonSettings));
    }

    public static void CopyFiles(DirectoryInfo source, DirectoryInfo target, string pattern)
    {
      CopyFiles(source, target, pattern, false, false, false);
    }

    /// <summary>
    /// Copies the files matching pattern from source to target.
    /// </summary>
    /// <param name="recursive">also copy the sub folders</param>
    /// <param name="keepExisting">leave files that exist in target</param>
    /// <param name="move">remove the source files after copying</param>
    public static void CopyFiles(DirectoryInfo source, DirectoryInfo target, string pattern, bool recursive, bool keepExisting, bool move)
    {
      if (!source.Exists)
        return;
      if (!target.Exists)
        target.Create();
      foreach (FileInfo file in source.GetFiles(pattern))
      {
        string dest = Path.Combine(target.FullName, file.Name);
        if (keepExisting && File.Exists(dest))
          continue;
        file.CopyTo(dest, true);
        if (move)
          file.Delete();
      }
      if (recursive)
      {
        foreach (DirectoryInfo dir in source.GetDirectories())
          CopyFiles(dir, new DirectoryInfo(Path.Combine(target.FullName, dir.Name)), pattern, true, keepExisting, move);
      }
    }

    public static FileInfo GetFileInfoOfMenu(FileInfo[] files, string menuName)
    {
      return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.Name) == menuName && f.Extension.ToLower() == ".json");
    }

    public static FileInfo GetFileInfoOfVideoTrack(VideoTrack track)
    {
      if (string.IsNullOrEmpty(track.FilePath) || !File.Exists(track.FilePath))
        return null;
      return new FileInfo(track.FilePath);
    }

    public static string GetImageDirOfDiskMenu(DirectoryInfo[] dirs, string menuName)
    {
      DirectoryInfo dir = dirs.FirstOrDefault(d => d.Name == menuName + "_files");
      return dir == null ? null : dir.FullName;
    }
  }
}
