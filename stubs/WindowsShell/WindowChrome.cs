// Stand-in for Microsoft.Windows.Shell.WindowChrome (WPF Shell Integration Library): a window's
// custom chrome, handed on to the framework's own System.Windows.Shell.WindowChrome.
using System.Windows;

namespace Microsoft.Windows.Shell
{
    public class WindowChrome : Freezable
    {
        public static readonly DependencyProperty CaptionHeightProperty = DependencyProperty.Register(
            "CaptionHeight", typeof(double), typeof(WindowChrome), new PropertyMetadata(0.0));

        public double CaptionHeight
        {
            get { return (double)GetValue(CaptionHeightProperty); }
            set { SetValue(CaptionHeightProperty, value); }
        }

        public static readonly DependencyProperty WindowChromeProperty = DependencyProperty.RegisterAttached(
            "WindowChrome", typeof(WindowChrome), typeof(WindowChrome), new PropertyMetadata(null, OnWindowChromeChanged));

        public static WindowChrome GetWindowChrome(Window window)
        {
            return (WindowChrome)window.GetValue(WindowChromeProperty);
        }

        public static void SetWindowChrome(Window window, WindowChrome chrome)
        {
            window.SetValue(WindowChromeProperty, chrome);
        }

        public static readonly DependencyProperty IsHitTestVisibleInChromeProperty = DependencyProperty.RegisterAttached(
            "IsHitTestVisibleInChrome", typeof(bool), typeof(WindowChrome), new PropertyMetadata(false, OnHitTestChanged));

        public static bool GetIsHitTestVisibleInChrome(IInputElement element)
        {
            return (bool)((DependencyObject)element).GetValue(IsHitTestVisibleInChromeProperty);
        }

        public static void SetIsHitTestVisibleInChrome(IInputElement element, bool value)
        {
            ((DependencyObject)element).SetValue(IsHitTestVisibleInChromeProperty, value);
        }

        private static void OnWindowChromeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chrome = (WindowChrome)e.NewValue;
            // Only CaptionHeight is handed on, and only when a chrome is attached to a window.
            // Later changes to CaptionHeight on the attached object are not passed on. Unlike the
            // library's WindowChrome, this stub has no ResizeBorderThickness, GlassFrameThickness
            // or CornerRadius.
            System.Windows.Shell.WindowChrome.SetWindowChrome((Window)d,
                chrome == null ? null : new System.Windows.Shell.WindowChrome { CaptionHeight = chrome.CaptionHeight });
        }

        private static void OnHitTestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Shell.WindowChrome.SetIsHitTestVisibleInChrome((IInputElement)d, (bool)e.NewValue);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new WindowChrome();
        }
    }
}
