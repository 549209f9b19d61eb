using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace TORBENIX.Gui._1Projects
{
    /// <summary>
    /// The OEM resource dictionaries beside the program (UserFiles\oem\*.AML). They are loose XAML
    /// under another extension, which ResourceDictionary.Source refuses (it loads only the XAML and
    /// BAML file types), so the file is read with the XAML reader.
    /// </summary>
    internal static class OemResources
    {
        public static ResourceDictionary Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (ResourceDictionary)XamlReader.Load(stream);
        }
    }
}
