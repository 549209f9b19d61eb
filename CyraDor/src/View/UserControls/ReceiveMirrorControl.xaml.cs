using System.Windows.Controls;

namespace CyraDor.View.UserControls
{
    /// <summary>
    /// Body of a notice for a received mirror record (the record is the DataContext).
    /// </summary>
    public partial class ReceiveMirrorControl : UserControl
    {
        public ReceiveMirrorControl()
        {
            InitializeComponent();
        }
    }
}
