using System.Xml.Serialization;
using TORBENIX.Basics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SaveRecodeProfileInternal
    {
        #region Eigenschaften

        /// <summary>
        /// Kept apart from the SaveRecodeProfile list, with its own lock, so the two lists never
        /// share state.
        /// </summary>
        private static RecodeProfileSettingList _list;
        private static object thisLock = new object();
        #endregion
    }
}
