/*
 * Hosts the floating widget: the constructor binds it to the shared widget view model and restores
 * the saved position. A left-button press anywhere drags the window, and the position is saved
 * when it closes.
 */
using System.Windows;
using System;
using System.Windows.Interop;
using System.Windows.Input;
using CyraDor.ViewModel;

namespace CyraDor.View
{
    /// <summary>
    /// WidgetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WidgetWindow
    {
        public WidgetWindow()
        {
            InitializeComponent();
            SetupViewModel(AppViewModel.Current.WidgetViewModel);
        }

        public void SetupViewModel(WidgetViewModel viewModel)
        {
            this.Title = AppViewModel.Current.AppName;
            this.DataContext = viewModel;  //设置ViewModel

            // Kept so OnClosed can save the position after DataContext may have changed.
            this.viewModel = viewModel; //本地引用ViewModel

            Point pt = viewModel.LoadWidgetPosition();
            this.Left = pt.X;
            this.Top = pt.Y;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove blocks until the button is released, and marking the event handled
                // stops further mouse-down processing.
                DragMove();
                e.Handled = true;
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            this.viewModel.SaveWidgetPosition(this.Left, this.Top);
            base.OnClosed(e);
        }

        private WidgetViewModel viewModel;
    }
}
