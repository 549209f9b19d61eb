using System;
using System.Windows;
using System.Windows.Controls;

namespace TORBENIX.Gui
{
    /// <summary>
    /// Shows a web page (shop, product and download pages) in a window with an IE-powered browser.
    /// </summary>
    public class ShopWindow : Window
    {
        private readonly WebBrowser _browser = new WebBrowser();

        public ShopWindow(string url)
        {
            Title = url;
            Width = 1000;
            Height = 760;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = _browser;
            _browser.Navigate(new Uri(url));
        }

        public static void OpenUrlInIePoweredWindow(string url)
        {
            try
            {
                new ShopWindow(url).Show();
            }
            catch (Exception e)
            {
                Log.Error("ShopWindow " + url, e);
            }
        }
    }
}
