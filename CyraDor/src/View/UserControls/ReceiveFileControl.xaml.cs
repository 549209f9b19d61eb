using System.Windows.Controls;

namespace CyraDor.View.UserControls
{
    /// <summary>
    /// Body of a notice for a received file record (the record is the DataContext).
    /// </summary>
    public partial class ReceiveFileControl : UserControl
    {
        public ReceiveFileControl()
        {
            InitializeComponent();
        }
    }
}
