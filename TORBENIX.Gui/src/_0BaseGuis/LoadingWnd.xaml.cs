using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TORBENIX.Gui._0BaseGuis
{
    /// <summary>
    /// Waiting overlay over a panel (the navigation host's LayoutRoot). It shows while its text
    /// is being set and hides itself when no new text came for a second.
    /// </summary>
    public partial class LoadingWnd : UserControl
    {
        private readonly DispatcherTimer _hideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public LoadingWnd(Panel layoutRoot)
        {
            InitializeComponent();
            Grid.SetRowSpan(this, 100);
            Grid.SetColumnSpan(this, 100);
            Panel.SetZIndex(this, 1000);
            layoutRoot.Children.Add(this);
            _hideTimer.Tick += (s, e) =>
            {
                _hideTimer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void SetText(string text)
        {
            LoadingText.Text = text;
            Visibility = Visibility.Visible;
            _hideTimer.Stop();
            _hideTimer.Start();
        }
    }
}
