using System.Xml.Serialization;
using TORBENIX.Basics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SaveQuickExport
    {
        /// <summary>
        /// Shared across all callers; access is meant to go through thisLock.
        /// </summary>
        private static QuickExportSettingList _list;
        private static object thisLock = new object();
    }
}
