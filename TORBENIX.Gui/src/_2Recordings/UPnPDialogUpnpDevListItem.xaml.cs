/*
 * Code-behind for a server entry in the combo box. It only loads its XAML, while HandleAddedDevice
 * fills its fields.
 */
using System.Windows;
using System.Windows.Controls;
using TORBENIX.Basics;

namespace TORBENIX.Gui._2Recordings
{
    public partial class OpenDialogUpnpDevListItem : System.Windows.Controls.UserControl
    {
        public OpenDialogUpnpDevListItem()
        {
            InitializeComponent();
        }
    }

}
