/*
 * Helpers for a WPF product-manager window that block their thread, rebuild a product section,
 * then hide a success or error panel. The UHD helpers call InitUhdSection(true) and the recode
 * helpers call InitRSection, after setting showPageR where needed. Small context classes carry
 * values into work that runs later. One class opens a modal copy of this window for registration
 * and reads back _regValid once it closes.
 */
namespace TORBENIX.Gui._0BaseGuis
{
    using System;
    using System.IO.Compression;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Animation;
    using Basics;
    using TORBENIX.Io;
    using PvLogiciels.dotNetProtector.Runtime;

    public partial class ProductManagerWnd : System.Windows.Window
    {
        public delegate void LoadUhdKeyDelegate(string errTxt);

        public delegate void SendUhdDemoReqDelegate(string errTxt);

        #region Fields and constructors

        Window openerWindow;
        /// <summary>
        /// Read by RegisterDialogContext after ShowDialog returns, as the result of registration.
        /// </summary>
        private bool _regValid = false;

        /// <summary>
        /// showPageUhd, showPageTC and showPageR each hold the page one product section shows.
        /// </summary>
        enum ShowPage { Installed, DemoRequest, Register, NotInstalled }
        ShowPage showPageUhd;
        Int32 internalCustIdUhd;
        string internalPasswordUhd;
        string hd3demoReqName, hd3demoReqForeName, hd3demoReqMail, hd3demoReqContent;
        ShowPage showPageTC;
        ShowPage showPageR;

        #endregion
        #region event shadowings

        /// <summary>
        /// Sleeps 2000 ms first, so the success grid stays visible through the wait and the section
        /// is rebuilt before the grid collapses.
        /// </summary>
        private void HideInstalledSuccessAfterDelay()
        {
            System.Threading.Thread.Sleep(2000);
            InitUhdSection(true);
            UhdSuccessGridInst.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void HideRegisterSuccessAfterDelay()
        {
            System.Threading.Thread.Sleep(2000);
            InitUhdSection(true);
            UhdSuccessGridReg.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void HideDemoRequestSuccessAfterDelay()
        {
            System.Threading.Thread.Sleep(2000);
            InitUhdSection(true);
            UhdSuccessGridDemoReq.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void HideRecodeSuccessAfterDelay()
        {
            System.Threading.Thread.Sleep(2000);
            // Set before InitRSection so the recode section is rebuilt on its Installed page.
            showPageR = ProductManagerWnd.ShowPage.Installed;
            InitRSection();
            RecodeSuccess.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Copies customerId and password into a new modal window and copies its _regValid back
        /// into result.
        /// </summary>
        private sealed class RegisterDialogContext
        {
            public uint customerId;
            public string password;
            public bool result;

            internal void ShowRegisterDialog()
            {
                ProductManagerWnd wnd = new ProductManagerWnd();
                wnd.TI_trueCover.Visibility = System.Windows.Visibility.Hidden;
                wnd.TI_recode.Visibility = System.Windows.Visibility.Hidden;
                // A customerId of 0 leaves the id box as the new window set it; 1234 would fill it
                // with "1234".
                if (customerId > 0)
                    wnd.TB_UHD_custId.Text = customerId.ToString();
                wnd.TB_UHD_pass.Password = password;
                wnd.Topmost = true;
                // ShowDialog blocks until the window closes, so the _regValid read below is final.
                wnd.ShowDialog();
                result = wnd._regValid;
            }
        }

        private sealed class XmlRefreshContext
        {
            public System.Windows.Data.XmlDataProvider xmlData;

            internal void RefreshXmlData()
            {
                xmlData.Refresh();
            }
        }

        private sealed class ErrorPanelHider
        {
            /// <summary>
            /// True rebuilds the recode section, false the UHD section, before the panel is hidden
            /// and its text cleared.
            /// </summary>
            public bool isRecode;
            public ProductManagerWnd OwnerWindow;
            public System.Windows.Controls.Grid panel;
            public System.Windows.Controls.TextBlock text;

            internal void ResetPanelAfterDelay()
            {
                // The error stays for 5000 ms, longer than the 2000 ms success messages.
                Thread.Sleep(5000);
                if (isRecode)
                    OwnerWindow.InitRSection();
                else
                    OwnerWindow.InitUhdSection(true);
                panel.Visibility = System.Windows.Visibility.Collapsed;
                text.Text = String.Empty;
            }
        }
        #endregion
    }
}
