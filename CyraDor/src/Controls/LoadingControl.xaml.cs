/*
 * WPF user control whose visuals are built from its XAML markup.
 */
using System.Windows.Controls;

namespace CyraDor.Controls
{
    public partial class LoadingControl : UserControl
    {
        public LoadingControl()
        {
            InitializeComponent();
        }
    }
}
