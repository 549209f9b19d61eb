using CyraDor.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CyraDor.View
{
    public static class WindowProperties
    {
		/// <summary>
		/// Attached flag defaulting to false; its getter and setter only store and read the value,
		/// and nothing in this class reacts to it.
		/// </summary>
		public static readonly DependencyProperty EnableSettingProperty = DependencyProperty.RegisterAttached("EnableSetting", typeof(bool), typeof(WindowProperties), new PropertyMetadata(false));
		public static bool GetEnableSetting(DependencyObject obj)
		{
			return (bool)obj.GetValue(EnableSettingProperty);
		}

		public static void SetEnableSetting(DependencyObject obj, bool value)
		{
			obj.SetValue(EnableSettingProperty, value);
		}

		/// <summary>
		/// The only flag in this class that defaults to true.
		/// </summary>
		public static readonly DependencyProperty EnableMinimizeProperty = DependencyProperty.RegisterAttached("EnableMinimize", typeof(bool), typeof(WindowProperties), new PropertyMetadata(true));
		public static bool GetEnableMinimize(DependencyObject obj)
		{
			return (bool)obj.GetValue(EnableMinimizeProperty);
		}

		public static void SetEnableMinimize(DependencyObject obj, bool value)
		{
			obj.SetValue(EnableMinimizeProperty, value);
		}

		public static readonly DependencyProperty MenuVisibleProperty = DependencyProperty.RegisterAttached("MenuVisible", typeof(bool), typeof(WindowProperties), new PropertyMetadata(false));
		public static bool GetMenuVisible(DependencyObject obj)
		{
			return (bool)obj.GetValue(MenuVisibleProperty);
		}

		public static void SetMenuVisible(DependencyObject obj, bool value)
		{
			obj.SetValue(MenuVisibleProperty, value);
		}

		/// <summary>
		/// The default margin is -8 on the right, so whatever uses it extends 8 units past the
		/// right edge.
		/// </summary>
		public static readonly DependencyProperty ControlBackgroundMarginProperty = DependencyProperty.RegisterAttached("ControlBackgroundMargin", typeof(Thickness), typeof(WindowProperties), new PropertyMetadata(new Thickness(0, 0, -8, 0)));
		public static Thickness GetControlBackgroundMargin(DependencyObject obj)
		{
			return (Thickness)obj.GetValue(ControlBackgroundMarginProperty);
		}

		public static void SetControlBackgroundMargin(DependencyObject obj, Thickness value)
		{
			obj.SetValue(ControlBackgroundMarginProperty, value);
		}
		
		/// <summary>
		/// Only a Window target with a new value of true does anything; false or a non-Window
		/// target is ignored. It must be set before the window's SourceInitialized event fires,
		/// because the message hook is added only from that event.
		/// </summary>
		public static readonly DependencyProperty PreventBlockProperty = DependencyProperty.RegisterAttached("PreventBlock", typeof(bool), typeof(WindowProperties), new PropertyMetadata(false 
			, (sender, e) =>
			{
				var window = sender as Window;
				if (window != null)
				{
					bool value = (bool)e.NewValue;
					if (value)
					{
						window.SourceInitialized += window_SourceInitialized;
					}
				}
			}));
		public static bool GetPreventBlock(DependencyObject obj)
		{
			return (bool)obj.GetValue(PreventBlockProperty);
		}

		public static void SetPreventBlock(DependencyObject obj, bool value)
		{
			obj.SetValue(PreventBlockProperty, value);
		}

		/// <summary>
		/// SourceInitialized fires once the window has a Win32 handle, so
		/// PresentationSource.FromVisual can return the HwndSource to hook here.
		/// </summary>
		private static void window_SourceInitialized(object sender, EventArgs e)
		{
			Window window = sender as Window;
			var source = PresentationSource.FromVisual(window) as HwndSource;
			source.AddHook(WndProc);
		}

		/// <summary>
		/// Leaves handled false and returns zero, so every message, including WM_ENABLE, still goes
		/// on to default processing after this check.
		/// </summary>
		private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				// 窓が無効化されるときに飛んでくるので再度有効にする
				case (int)Native.WM.ENABLE:
					// WM_ENABLE carries a nonzero wParam when the window is being enabled and zero
					// when it is being disabled, so this test catches only the disable case.
					if (wParam.ToInt32() <= 0)
					{
						Native.SetNativeEnabled(hwnd, true);
					}
					break;
			}
			return IntPtr.Zero;
		}
	}
}
