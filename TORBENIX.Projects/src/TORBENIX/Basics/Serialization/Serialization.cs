using System.IO;
using System.Xml;
using TORBENIX.Projects;

namespace TORBENIX.Basics.Serialization
{
  /// <summary>
  /// Saves and loads an object of type T as an XML file.
  /// </summary>
  public class XmlSerializer<T>
  {
    private readonly System.Xml.Serialization.XmlSerializer _serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

    public void Save(string path, T value)
    {
      string dir = Path.GetDirectoryName(path);
      if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
        Directory.CreateDirectory(dir);
      using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
        _serializer.Serialize(writer, value);
    }

    public T Load(string path)
    {
      using (XmlReader reader = XmlReader.Create(path))
        return (T)_serializer.Deserialize(reader);
    }
  }

  /// <summary>
  /// Namespaces and version of the recording metadata XML.
  /// </summary>
  public static class XmlNamespaces
  {
    public const string CurrentVersion = "1.0";

    /// <summary>
    /// Marks the metadata with the current version before it is written.
    /// </summary>
    public static void Add(RecordingMetadata metadata)
    {
      metadata.SetXmlVersion(CurrentVersion);
    }

    /// <summary>
    /// Brings metadata read from an older file to the current version.
    /// </summary>
    public static void Upgrade(RecordingMetadata metadata, out RecordingMetadata upgraded)
    {
      if (metadata != null && string.IsNullOrEmpty(metadata.XmlVersion))
        metadata.SetXmlVersion(CurrentVersion);
      upgraded = metadata;
    }
  }
}
