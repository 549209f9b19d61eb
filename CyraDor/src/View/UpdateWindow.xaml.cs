/*
 * Shows an update window whose only code loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyraDor.View
{
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
        }
    }
}
