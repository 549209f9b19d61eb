using System;
using System.IO;
using System.Xml.Serialization;
using TORBENIX.Basics;
using TORBENIX.Projects;

namespace TORBENIX.Function
{
    /// <summary>
    /// Reads and writes a settings list (export presets, recode profiles) as XML in the studio's data folder.
    /// </summary>
    internal static class XmlListFile
    {
        /// <summary>
        /// The list in the file, or the empty one when there is no file yet.
        /// </summary>
        public static T Load<T>(string name, Func<T> empty)
        {
            string file = Path.Combine(Settings.DataFolder, name);
            if (!File.Exists(file))
                return empty();
            using (FileStream stream = File.OpenRead(file))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static void Save<T>(string name, T list)
        {
            Directory.CreateDirectory(Settings.DataFolder);
            using (FileStream stream = File.Create(Path.Combine(Settings.DataFolder, name)))
                new XmlSerializer(typeof(T)).Serialize(stream, list);
        }
    }
}
