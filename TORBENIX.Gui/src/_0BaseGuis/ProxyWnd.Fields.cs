/*
 * Holds ProxyWnd's m_ignoreEvents flag, which starts false.
 */
namespace TORBENIX.Gui._0BaseGuis
{
    using System.Windows;

    public partial class ProxyWnd : System.Windows.Window
    {

        #region Fields

        bool m_ignoreEvents = false;

        #endregion
    }
}
