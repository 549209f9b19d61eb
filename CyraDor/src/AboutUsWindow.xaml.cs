/*
 * Code-behind of the about window, whose bindings resolve against the shared AppViewModel.Current
 * instance set as its DataContext.
 */
using CyraDor.ViewModel;
using System.Windows;

namespace CyraDor
{
    /// <summary>
    /// AboutUsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsWindow : Window
    {
        public AboutUsWindow()
        {
            InitializeComponent();
            DataContext = AppViewModel.Current;
        }      
    }
}
