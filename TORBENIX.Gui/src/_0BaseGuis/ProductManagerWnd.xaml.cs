/*
 * Shows one tab per product (HD3, SD1, TC, Comp2, R) with its install and license state, and lets
 * the user register a key or request a demo. The constructor runs each Init*Section, which reads
 * PlhSystem state into the labels and sets that product's showPage* field. The tab-click handlers
 * read that field and bring panels into view or push them out by changing margins. For HD3 and
 * SD1, registration and demo requests run on a worker thread and pass their result string through
 * DispatcherHelper.Invoke to the public *Result methods. Those methods update the tab, refresh the
 * license and close the window once it is valid. For TC, Comp2 and R, the register button only
 * opens the shop.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Security.Cryptography;


namespace TORBENIX.Gui._0BaseGuis
{
    /// <summary>
    /// Interaction logic for ProductManagerWnd.xaml
    /// </summary>
    public partial class ProductManagerWnd : Window
    {
        /// <summary>The window which was the owner when the callflow password message was shown.</summary>
        System.Windows.Window openerWindow = null;

        /// <summary>Condition for successful several-modes-registration, if set to true the cleanup routine at end of
        /// OpenDialog is stopped.</summary>
        bool _regValid = false;


        /// <summary>
        /// Opens the window modally with the HD3 fields prefilled and reports whether a
        /// registration made the license valid. The whole dialog runs inside the delegate given to
        /// DispatcherHelper.Invoke. The value of _regValid is copied into result once ShowDialog
        /// returns. Only the HD3 and SD1 result methods set _regValid to true, and they do so just
        /// before calling Close.
        /// </summary>
        public static bool RegisterModeShowDialog(uint customerId, string password)
        {
            bool result = false;
            DispatcherHelper.Invoke(delegate
            {
                ProductManagerWnd dlg = new ProductManagerWnd();
                // The TC, Comp2 and R tab items are hidden in this mode, so the user can only
                // register on the HD3 and SD1 tabs.
                dlg.TI_trueCover.Visibility = Visibility.Hidden;
                dlg.TI_compress.Visibility = Visibility.Hidden;
                dlg.TI_recode.Visibility = Visibility.Hidden;

                // A customer id of 0 leaves the id box as it is, for the user to fill in. The
                // password is copied whatever its value.
                if (customerId > 0)
                {
                    dlg.TB_HD3_custId.Text = customerId.ToString();
                }
                dlg.TB_HD3_pass.Password = password;
                // Topmost keeps the dialog above other windows while it blocks in ShowDialog.
                dlg.Topmost = true;
                dlg.ShowDialog();
                result = dlg._regValid;
            });
            return result;
        }


        /// <summary>
        /// Selects which panel a product tab shows. Each product keeps its own value in a showPage*
        /// field, and the matching tab-click handler reads it.
        /// </summary>
        private enum ShowPage
        {
            Installed,
            DemoRequest,
            Register,
            NotInstalled
        }

        #region HARD3
        /// <summary>How the register panels shall be shown.</summary>
        ShowPage showPageHd3 = ShowPage.DemoRequest;
        /// <summary>Entered data.</summary>
        int internalCustIdHd3 = 0;
        /// <summary>Entered data.</summary>
        string internalPasswordHd3 = "";
        /// <summary>Entered data.</summary>
        string hd3demoReqName;
        /// <summary>Entered data.</summary>
        string hd3demoReqForeName;
        /// <summary>Entered data.</summary>
        string hd3demoReqMail;
        /// <summary>Entered data.</summary>
        string hd3demoReqContent;
        #endregion

        #region STUDIO1
        /// <summary>How the register panels shall be shown.</summary>
        ShowPage showPageSd1 = ShowPage.DemoRequest;
        /// <summary>Entered data.</summary>
        int internalCustIdSd1 = 0;
        /// <summary>Entered data.</summary>
        string internalPasswordSd1 = "";
        /// <summary>Entered data.</summary>
        string sd1demoReqName;
        /// <summary>Entered data.</summary>
        string sd1demoReqMail;
        /// <summary>Entered data.</summary>
        string sd1demoReqContent;
        #endregion

        #region TRUECOVER
        /// <summary>How the register panels shall be shown.</summary>
        ShowPage showPageTC = ShowPage.NotInstalled;
        #endregion
        
        #region COMPRESS v2
        /// <summary>How the register panels shall be shown.</summary>
        ShowPage showPageComp2 = ShowPage.NotInstalled;
        #endregion

        #region RECODE
        /// <summary>How the register panels shall be shown.</summary>
        ShowPage showPageR = ShowPage.NotInstalled;
        #endregion


        /// <summary>
        /// The Init*Section calls must run after InitializeComponent, because they write to the
        /// named XAML controls. The showPage* values they set decide what the first tab click
        /// shows.
        /// </summary>
        public ProductManagerWnd()
        {
            InitializeComponent();

            InitHd3Section();
            InitSd1Section();
            InitTCSection();
            InitComp2Section();
            InitRSection();

            Title = ML.Product_Manager; // "Product Manager";

            // When the work area is taller than 1009 device-independent pixels, the height is
            // fixed at 1000. On smaller screens the height from the XAML stays.
            if (System.Windows.SystemParameters.WorkArea.Height > 1009)
            {
                Height = 1000;
            }

            // Window_Closed shows the window stored through SetWindowToBeReOpened, if one was
            // stored.
            this.Closed += new EventHandler(Window_Closed);
        }

        /// <summary>
        /// Asks PlhSystem.Product for the shop URL and opens it in a ShopWindow. The shop buttons
        /// of every tab, and the register buttons of TC, Comp2 and R, all come here.
        /// </summary>
        void OpenShop() // v3.8.45
        {
            var url = PlhSystem.Product.GetShopUrl();
            ShopWindow.OpenUrlInIePoweredWindow(url);
        }

        /// <summary>
        /// Opens the page that PlhSystem.Product returns for a product id. The TC, Comp2 and R
        /// website buttons pass their IdProd.
        /// </summary>
        void OpenProductWebsite(int pageId)
        {
            var url = PlhSystem.Product.GetUrlForId(pageId);
            ShopWindow.OpenUrlInIePoweredWindow(url);
        }

        /// <summary>For reopen after processing the password.</summary>
        public void SetWindowToBeReOpened(Window window)
        {
            // Replaces any window stored earlier. Window_Closed shows this window and then clears
            // the field.
            openerWindow = window;
        }



        /// <summary>
        /// Runs after the window has closed and shows the stored window again. If the stored window
        /// is the main window, a new PasswordCallWindow is stored in its place and shown instead.
        /// With passwordTime at 3 or more, it is built with the key-entered message; below 3, it is
        /// built with no message. The second test already sees the replacement, which is not a
        /// MainWindow, so at most one of the two branches runs.
        /// </summary>
        void Window_Closed(object sender, EventArgs e)
        {
            if (openerWindow != null)
            {
                // reopen:
                if (openerWindow is TORBENIX.Gui._1Main.MainWindow && ((TORBENIX.Gui._1Main.MainWindow)openerWindow).passwordTime >= 3) // ever shown 3 times
                {
                    string message =
                        ML.Key + " " + ML.entered + ". " + ML.Please_let_us_know_if_you_have_problems_;
                    //     "Key entered. Please let us know if you have problems using your software!";
                    this.SetWindowToBeReOpened(new PasswordCallWindow(message));
                }
                if (openerWindow is TORBENIX.Gui._1Main.MainWindow && ((TORBENIX.Gui._1Main.MainWindow)openerWindow).passwordTime < 3) // callflow
                {
                    this.SetWindowToBeReOpened(new PasswordCallWindow());
                }
                // At this point openerWindow may be the new PasswordCallWindow rather than the
                // window passed in.
                openerWindow.Topmost = true;
                openerWindow.Show();

                // Clearing the field keeps a later Closed event from showing the same window
                // again.
                openerWindow = null;
            }
        }

        private void BTN_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the downloads page in a ShopWindow and then closes the manager, which runs
        /// Window_Closed.
        /// </summary>
        private void BTN_downloadPage_Click(object sender, RoutedEventArgs e)
        {
            ShopWindow.OpenUrlInIePoweredWindow("https://activate.product.example/downloads.aspx");
            Close();
        }

        #region HD3

        /// <summary>
        /// Rebuilds the HD3 tab from the product state. If the product is not installed, the state
        /// is NotInstalled, the website button gets its label and the register button is hidden. If
        /// it is installed, the state is reset to Installed, and the license state picks the text.
        /// Trial shows the trial text and the register button, unless LicenseStatus.IsTesterVersion
        /// is true, in which case the tester text shows and the button is hidden. Registered opens
        /// the key row and shows the customer id. Any other state shows the not-registered text
        /// with the button. The result methods call this again after each registration attempt.
        /// </summary>
        void InitHd3Section()
        {
          if (PlhSystem.ProductHd3.IsInstalled)
          {
            showPageHd3 = ShowPage.Installed;

            if (PlhSystem.ProductHd3.LicenseState == ProductState.Trial)
            {
              // Only trial users who are not on a tester version are offered the register button.
              if (PlhSystem.ProductHd3.LicenseStatus.IsTesterVersion == false) // v4.0.13.0
              {
                HD3_LicState.Text = ML.Product_in_trial_mode__You_can_use_the_product_free_for_5_hours;
                BTN_HD3_register.Visibility = Visibility.Visible;
                BTN_HD3_register.Content = ML.Btn_Have_a_serial_number___en; // "Have a serial number?";
              }
              else
              {
                HD3_LicState.Text = ML.Product_in_tester_mode;
                BTN_HD3_register.Visibility = Visibility.Hidden;
              }
            }
            else if (PlhSystem.ProductHd3.LicenseState == ProductState.Registered)
            {
              HD3_LicState.Text = ML.Product_registered + "\n" + ML.Process_status_Processing___;
              // A height of 90 opens the row that holds the customer id label and value.
              HD3_keyRow.Height = new GridLength(90);
              HD3_TesterIdLbl.Text = ML.Customer_Account_ID + ":";
              HD3_TesterId.Text = PlhSystem.ProductHd3.LicenseStatus.TesterCustomerId.ToString();
              // With the text emptied, the demo-request label has nothing left to click.
              HD3_requestDemoLbl.Text = "";
              BTN_HD3_register.Visibility = Visibility.Hidden;
            }
            else
            {
              HD3_LicState.Text = ML.Product_not_registered; //"Product not registered";
              BTN_HD3_register.Visibility = Visibility.Visible;
              BTN_HD3_register.Content = ML.Btn_Have_a_serial_number___en; //"Have a serial number?";
            }
          }
          else // not installed
          {
            showPageHd3 = ShowPage.NotInstalled;
            BTN_HD3_website.Content = ML.Product_Website; //"DVD-lab Studio" + " Website";
            BTN_HD3_register.Visibility = Visibility.Hidden;
          }
        }


        /// <summary>Called when user clicks on the DVD-lab Studio tab item in the Productmanager.</summary>
        private void TI_studioHD3_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Shows the panel that showPageHd3 selects. A margin of 8 places a panel in view, and
            // a bottom margin of -2000 pushes it out of sight. Inside each case the ternaries
            // always give the same results. Installed sets the key row to 90, shows the installed
            // panel and pushes the register panel out. Register shows the register panel and
            // pushes the installed panel out. DemoRequest and NotInstalled change nothing. Other
            // handlers call this with null arguments after setting showPageHd3, and it never reads
            // its arguments.
            switch (showPageHd3)
            {
                case ShowPage.Installed:
                    HD3_keyRow.Height = showPageHd3 != ShowPage.Installed ? new GridLength(0) : new GridLength(90);
                    PNL_HD3_installed.Margin = showPageHd3 != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_HD3_register.Margin = showPageHd3 != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.DemoRequest:
                    break;
                case ShowPage.Register:
                    // Forces a layout pass on the register panel and its error text before the
                    // panel moves into view.
                    PNL_HD3_register.UpdateLayout();
                    TB_HD3_errorMsg.UpdateLayout();
                    PNL_HD3_register.Margin = showPageHd3 != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_HD3_installed.Margin = showPageHd3 != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.NotInstalled:
                    break;
                default:
                    break;
            }
        }


        void BTN_HD3_website_Click(object sender, RoutedEventArgs e)
        {
          OpenShop(); // v3.8.45
        }

        void BTN_HD3_shop_Click(object sender, RoutedEventArgs e)
        {
          OpenShop(); // v3.8.45
        }

        /// <summary>
        /// Switches the tab to the register panel. The (8,8,8,0) margin set here is overwritten
        /// with (8,8,8,8) by the tab handler straight after.
        /// </summary>
        void BTN_HD3_register_Click(object sender, RoutedEventArgs e)
        {
            showPageHd3 = ShowPage.Register;

            PNL_HD3_register.Margin = new Thickness(8, 8, 8, 0);
            TI_studioHD3_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Pressing Return in the password box submits the form the same way the button does. The
        /// null arguments are never read.
        /// </summary>
        void TB_HD3_pass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                BTN_HD3_processRegister_Click(null, null);
            }
        }

        /// <summary>
        /// Checks the input on the UI thread, then moves registration to a worker thread. int.Parse
        /// throws on empty, non-numeric or out-of-range text, and the catch then shows the same
        /// message as the range check. The id must be at least 1 and the password at least 5
        /// characters long, so an id of "0" or a password of "abcd" is rejected. The loading grid
        /// stays visible until a result method hides it.
        /// </summary>
        void BTN_HD3_processRegister_Click(object sender, RoutedEventArgs e)
        {
            PNL_HD3_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGrid.Visibility = Visibility.Visible;

            try
            {
                int custIdTe = int.Parse(TB_HD3_custId.Text);
                if (custIdTe < 1 || TB_HD3_pass.Password.Length < 5)
                {
                    // invalid data
                    TB_HD3_errorMsg.Text = ML.Customer_Account_ID_or_Serial_Number_incorrect;
                    PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGrid.Visibility = Visibility.Hidden;
                    return;
                }

                // valid data
                internalCustIdHd3 = (int)custIdTe;
                // The worker thread reads these fields, not the controls, so they must be set
                // before Start.
                internalPasswordHd3 = TB_HD3_pass.Password;
                System.Threading.Thread loadThread = new System.Threading.Thread(LoadHd3KeyInThread);
                loadThread.Name = "Load Hard3 Key";
                loadThread.Start();
            }
            catch
            {
                // invalid data
                TB_HD3_errorMsg.Text = ML.Customer_Account_ID_or_Serial_Number_incorrect;
                PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                LoadingGrid.Visibility = Visibility.Hidden;
                return;
            }
        }


        /// <summary>
        /// Starts the same worker as the register button but skips the input checks. It uses
        /// whatever internalCustIdHd3 and internalPasswordHd3 already hold. If starting the thread
        /// fails, the error is only logged, with code 1000.
        /// </summary>
        public void LoadHd3Key()
        {
            try
            {
                PNL_HD3_demoRequestContent.Visibility = Visibility.Hidden;
                LoadingGrid.Visibility = Visibility.Visible;
                var loadThread = new System.Threading.Thread(LoadHd3KeyInThread);
                loadThread.Name = "Load Hard3 Key";
                loadThread.Start();
            }
            catch (Exception err)
            {
                StaticHelperPlh.WriteLogEntry("Key: Run " + err.GetType().Name + ": " + err.Message, 1000);
            }
        }

        /// <summary>
        /// Delegate type that the worker uses to pass its result string to LoadHd3KeyInThreadResult
        /// or LoadHd3KeyInThreadResultPositive.
        /// </summary>
        public delegate void LoadHd3KeyDelegate(string errTxt);
        /// <summary>
        /// Handles a failed registration. It shows the error text, then checks the license state
        /// again, because the worker may have changed it. If the product now counts as registered,
        /// StaticHelperPlh.CheckCustomerIdAndPassword decides: any non-empty text it returns is
        /// shown and the method stops. Otherwise mail passwords are generated. If the product is
        /// not registered, the connect-failure text replaces the error. After a second refresh, the
        /// tab is rebuilt and listeners are told of the change. The window closes only if the
        /// license is valid.
        /// </summary>
        public void LoadHd3KeyInThreadResult(string errTxt) // has to be public to allow calls by thread
        {
            // Null or empty text becomes the connect-failure message. This test must come before
            // the Contains test below, which would throw on null.
            if (errTxt == null || errTxt == "")
                errTxt = ML.Could_not_connect_to_server__Please_try_again_later_;
                                // "Could not connect to server. Please try again later!";
            if (errTxt.Contains("already activated"))
                errTxt = "Your license is already activated, please wait before your computer clock goes beyond at least +25minutes from the actual time/date.";

            TB_HD3_errorMsg.Text = errTxt;
            PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGrid.Visibility = Visibility.Hidden;

            // Reloads the license state before LicenseState is read, since the worker thread may
            // have changed it.
            PlhSystem.ProductHd3.CheckLicenseStateIfNeeded();
            if (PlhSystem.ProductHd3.LicenseState == ProductState.Registered)
            {
                string invalidText = StaticHelperPlh.CheckCustomerIdAndPassword(internalCustIdHd3, internalPasswordHd3);
                if (invalidText != "")
                {
                    TB_HD3_errorMsg.Text = invalidText;
                    return;
                }
                // Only reached when CheckCustomerIdAndPassword returned an empty string.
                PlhSystem.ProductHd3.GenerateMailPasswordsFromPassword(internalPasswordHd3); // writes registry
            }
            else
            {
                TB_HD3_errorMsg.Text = ML.Could_not_connect_to_server__Please_try_again_later_;
                    // "Could not connect to server. Please try again later!";
            }
            // if we had an error message checkregistration checks for successconfirmation window
            PlhSystem.ProductHd3.CheckLicenseStateIfNeeded();
            // When the license is still not valid, this message replaces whatever text the
            // branches above set.
            if (PlhSystem.ProductHd3.LicenseIsValid == false)
            {
                TB_HD3_errorMsg.Text = ML.Registration_not_successful_Please_check_your_data;
                                        // "Registration not successful. Please check your data!";
            }
            // Resets showPageHd3 to Installed if the product is installed, and rewrites the labels
            // for the new license state. The error text box is not touched.
            InitHd3Section();
            LoadingGrid.Visibility = Visibility.Hidden;
            // Tells the product's listeners that the license state may have changed.
            PlhSystem.ProductHd3.InvokeLicenseStateChangedEventByRefresh();

            // _regValid must be set before Close, because RegisterModeShowDialog reads it once
            // ShowDialog returns.
            if (PlhSystem.ProductHd3.LicenseIsValid)
            {
                _regValid = true;
                Close();
            }
        }

        /// <summary>
        /// Handles a successful registration. The worker passes an empty string, so the
        /// registration-successful message is shown. Unlike the failure path, no customer-id check
        /// runs here. If the product is not registered after the refresh, the success text stays in
        /// the box. The refresh, rebuild, notify and close steps match the failure path.
        /// </summary>
        public void LoadHd3KeyInThreadResultPositive(string errTxt) // has to be public to allow calls by thread
        {
            if (errTxt == null || errTxt == "")
                errTxt = ML.Registration_successful__Thank_you_;
            // "Registration successful! Thank you!";

            TB_HD3_errorMsg.Text = "";
            // The assignment to an empty string just above is overwritten here straight away.
            TB_HD3_errorMsg.Text = errTxt;
            PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGrid.Visibility = Visibility.Hidden;

            PlhSystem.ProductHd3.CheckLicenseStateIfNeeded();
            if (PlhSystem.ProductHd3.LicenseState == ProductState.Registered)
            {
                PlhSystem.ProductHd3.GenerateMailPasswordsFromPassword(internalPasswordHd3); // writes registry
            }

            PlhSystem.ProductHd3.CheckLicenseStateIfNeeded();
            InitHd3Section();
            LoadingGrid.Visibility = Visibility.Hidden;
            PlhSystem.ProductHd3.InvokeLicenseStateChangedEventByRefresh();

            if (PlhSystem.ProductHd3.LicenseIsValid)
            {
                _regValid = true;
                Close();
            }
        }

        /// <summary>
        /// Runs on the worker thread. If the product is already registered, there is no server
        /// call. The entered id is compared with GetRegisteredCustomerId, and a match regenerates
        /// the mail passwords from the entered password and counts as success. Any other id gives
        /// the incorrect-data text. If the product is not registered, RegisterWithCustomerId is
        /// called, and the string it returns is the error, where an empty string means success.
        /// From the button handler the id is at least 1, so the cast to uint keeps its value.
        /// </summary>
        void LoadHd3KeyInThread()
        {
            var errorTe = "";
            if (PlhSystem.ProductHd3.LicenseState == ProductState.Registered)
            {
                errorTe = ML.Customer_Account_ID_or_Serial_Number_incorrect;
                //       "Customer Account ID or Serial Number incorrect!";
                if (internalCustIdHd3 == PlhSystem.ProductHd3.GetRegisteredCustomerId())
                {
                    PlhSystem.ProductHd3.GenerateMailPasswordsFromPassword(internalPasswordHd3);
                    errorTe = "";
                }
            }
            else
            {
                errorTe = PlhSystem.ProductHd3.RegisterWithCustomerId((uint)internalCustIdHd3, internalPasswordHd3);
            }

            // An empty string picks the positive result method, and any other text picks the
            // failure method.
            if (errorTe != "")
            {
                DispatcherHelper.Invoke(new LoadHd3KeyDelegate(LoadHd3KeyInThreadResult), errorTe);
                return;
            }
            else
            {
                DispatcherHelper.Invoke(new LoadHd3KeyDelegate(LoadHd3KeyInThreadResultPositive), errorTe);
                return;
            }
        }


        /// <summary>
        /// Clears both inputs and returns the tab to the installed panel.
        /// </summary>
        void BTN_HD3_processCancel_Click(object sender, RoutedEventArgs e)
        {
            TB_HD3_custId.Text = "";
            TB_HD3_pass.Password = "";

            showPageHd3 = ShowPage.Installed;
            TI_studioHD3_MouseLeftButtonUp(null, null);
        }


        /// <summary>
        /// The tab handler has no action for DemoRequest, so this only records the new state.
        /// </summary>
        void HD3_requestDemoLbl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            showPageHd3 = ShowPage.DemoRequest;
            TI_studioHD3_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Checks the trimmed fields in this order: the mail through IsMailAdressValid, then a
        /// forename of at least 1 character, a name of at least 3 and content of at least 5. For
        /// example, the name "Al" is rejected. Every failure shows the same generic message and the
        /// error grid. If all checks pass, the request flag is written. A failure to write it is
        /// only logged, and the send still goes ahead. This path does not consult
        /// isHd3DemoRequestAllowed.
        /// </summary>
        void BTN_HD3_processDemoReq_Click(object sender, RoutedEventArgs e)
        {
            PNL_HD3_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGridHd3DemoReq.Visibility = Visibility.Visible;
            Hd3SuccessGridDemoReq.Visibility = Visibility.Hidden;
            Hd3ErrorGridDemoReq.Visibility = Visibility.Hidden;

            try
            {
                string name = TB_HD3_dr_name.Text;
                string forename = TB_HD3_dr_forename.Text;
                string mail = TB_HD3_dr_mail.Text;
                string content = TB_HD3_dr_content.Text;
                name = name.Trim();
                forename = forename.Trim();
                mail = mail.Trim();
                content = content.Trim();
                if (StaticHelperPlh.IsMailAdressValid(mail) == false)
                {
                    Hd3ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                                            // "An issue has occurred. We are sorry for the trouble.";
                    PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
                    Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                    return;
                }
                if (forename.Length < 1)
                {
                    // invalid data
                    Hd3ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                    PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
                    Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                    return;
                }
                if (name.Length < 3)
                {
                    // invalid data
                    Hd3ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                    PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
                    Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                    return;
                }
                if (content.Length < 5)
                {
                    // invalid data
                    Hd3ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                    PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
                    Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                    return;
                }

                // The flag is written before the thread starts, so it is already "1" whatever the
                // send returns.
                try
                {
                    writeHd3DemoRequestRegEntry();
                }
                catch (Exception err)
                {
                    StaticHelperPlh.WriteLogEntry("demoReq: Write registry " + err.GetType().Name + ": " + err.Message, 1000);
                }
                // valid data
                hd3demoReqName = name;
                hd3demoReqForeName = forename;
                hd3demoReqMail = mail;
                hd3demoReqContent = content;
                System.Threading.Thread loadThread = new System.Threading.Thread(SendHd3DemoReqInThread);
                loadThread.Name = "Load Hard3 Key";
                loadThread.Start();
            }
            catch
            {
                // invalid data
                Hd3ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
                Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// Sends the values already held in the hd3demoReq* fields, but only while
        /// isHd3DemoRequestAllowed returns true. Otherwise the error grid is shown with whatever
        /// text Hd3ErrorTbDemoReq already holds. Exceptions are logged with code 1000 and also lead
        /// to the error grid.
        /// </summary>
        public void SendHd3DemoReq()
        {
            try
            {
                if (isHd3DemoRequestAllowed())
                {
                    PNL_HD3_demoRequestContent.Visibility = Visibility.Hidden;
                    LoadingGridHd3DemoReq.Visibility = Visibility.Visible;
                    Hd3SuccessGridDemoReq.Visibility = Visibility.Hidden;
                    Hd3ErrorGridDemoReq.Visibility = Visibility.Hidden;

                    System.Threading.Thread loadThread = new System.Threading.Thread(SendHd3DemoReqInThread);
                    loadThread.Name = "Load Hard3 Key";
                    loadThread.Start();
                }
                else
                {
                    Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                    Hd3SuccessGridDemoReq.Visibility = Visibility.Hidden;
                    LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
                }
            }
            catch(Exception err)
            {
                StaticHelperPlh.WriteLogEntry("Demo Req: Run " + err.GetType().Name + ": " + err.Message, 1000);
                Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                Hd3SuccessGridDemoReq.Visibility = Visibility.Hidden;
                LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Delegate type that the sender thread uses to pass its result to one of the two result
        /// methods below.
        /// </summary>
        public delegate void SendHd3DemoReqDelegate(string errTxt);
        /// <summary>
        /// The text passed in only selects this path. The text shown is always the connect-failure
        /// message. The final visibility hides the form and the loading grid and shows only the
        /// error grid.
        /// </summary>
        public void SendHd3DemoReqInThreadResult(string errTxt) // has to be public to allow calls by thread
        {
            PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
            errTxt = ML.Could_not_connect_to_server__Please_try_again_later_;
            // "Could not connect to server. Please try again later!";

            Hd3ErrorTbDemoReq.Text = errTxt;
            PNL_HD3_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
            Hd3SuccessGridDemoReq.Visibility = Visibility.Hidden;
            Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The text passed in is replaced by the request-stored message. The final visibility hides
        /// the form and shows only the success grid.
        /// </summary>
        public void SendHd3DemoReqInThreadResultPositive(string errTxt) // has to be public to allow calls by thread
        {
            PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
            errTxt = ML.Your_request_was_successfully_stored___You_should_receive_an_activation_key_shortly_;
                        // "Your request was successfully stored. You should receive an activation key shortly.";

            Hd3SuccessTbDemoReq.Text = errTxt;
            PNL_HD3_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
            Hd3SuccessGridDemoReq.Visibility = Visibility.Visible;
            Hd3ErrorGridDemoReq.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sends the demo request on a worker thread. An exception from Send becomes "TypeName:
        /// message", so it is treated as a failure. Only an empty string from Send leads to the
        /// success path. If handing over the result fails, the error is logged with code 1000.
        /// </summary>
        void SendHd3DemoReqInThread()
        {
            var errorTe = "";
            try
            {
                var c = new PlhSystem.ProductHd3.DemoRequestCommunication();
                // The tag "hd3" and the four trimmed values stored by the button handler are
                // passed to Send, in this order.
                errorTe = c.Send("http://ws.hd3." + "\u0100" + ".net/activation/SetActivationRequest.php",
                                                        "hd3",
                                                        hd3demoReqName,
                                                        hd3demoReqForeName,
                                                        hd3demoReqMail,
                                                        hd3demoReqContent);
            }
            catch (Exception err)
            {
                errorTe = err.GetType().Name + ": " + err.Message;
            }
            try
            {
                if (errorTe != "")
                {
                    DispatcherHelper.Invoke(new SendHd3DemoReqDelegate(SendHd3DemoReqInThreadResult), errorTe);
                    return;
                }
                else
                {
                    DispatcherHelper.Invoke(new SendHd3DemoReqDelegate(SendHd3DemoReqInThreadResultPositive), errorTe);
                    return;
                }
            }
            catch (Exception err)
            {
                StaticHelperPlh.WriteLogEntry("demoReq: Finish " + err.GetType().Name + ": " + err.Message, 1000);
                PNL_HD3_demoRequestContent.Visibility = Visibility.Visible;
                LoadingGridHd3DemoReq.Visibility = Visibility.Hidden;
                Hd3SuccessGridDemoReq.Visibility = Visibility.Hidden;
                Hd3ErrorGridDemoReq.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// Allowed while no request is stored: false once the flag is exactly "1".
        /// </summary>
        bool isHd3DemoRequestAllowed()
        {
            var requested = PlhSystem.ProductHd3.IniDoesAlreadyHaveRequest;
            if (requested == "1")
                return false;
            return true;
        }
        /// <summary>
        /// Once the flag is "1", isHd3DemoRequestAllowed returns false.
        /// </summary>
        void writeHd3DemoRequestRegEntry()
        {
            PlhSystem.ProductHd3.IniDoesAlreadyHaveRequest = "1";
        }


        /// <summary>
        /// If the product is not installed, there is no installed panel to return to, so the window
        /// closes. Otherwise the name, mail and content boxes are cleared and the tab goes back to
        /// the installed view.
        /// </summary>
        void BTN_HD3_cancelDemoReq_Click(object sender, RoutedEventArgs e)
        {
            if (!PlhSystem.ProductHd3.IsInstalled)
            {
                Close();
                return;
            }
            TB_HD3_dr_name.Text = "";
            TB_HD3_dr_mail.Text = "";
            TB_HD3_dr_content.Text = "";

            showPageHd3 = ShowPage.Installed;
            TI_studioHD3_MouseLeftButtonUp(null, null);
        }
        #endregion




        #region STUDIO1
        /// <summary>
        /// Works like InitHd3Section, except that trial always shows the register button, since
        /// there is no tester-mode branch.
        /// </summary>
        void InitSd1Section()
        {

            if (PlhSystem.ProductSd1.IsInstalled)
            {
                showPageSd1 = ShowPage.Installed;

                if (PlhSystem.ProductSd1.LicenseState == ProductState.Trial)
                {
                    SD1_LicState.Text = ML.Product_in_trial_mode__You_can_use_the_product_free_for_5_hours;
                                        // "Product in trial mode.\nYou can use the product free for 5 hours";
                    BTN_SD1_register.Visibility = Visibility.Visible;
                    BTN_SD1_register.Content = ML.Btn_Have_a_serial_number___en; // "Have a serial number?";
                }
                else if (PlhSystem.ProductSd1.LicenseState == ProductState.Registered)
                {
                    SD1_LicState.Text = ML.Product_registered + "\n" + ML.Process_status_Processing___;
                                        // "Product registered";
                    SD1_keyRow.Height = new GridLength(90);
                    SD1_TesterIdLbl.Text = ML.Customer_Account_ID + ":";
                    // v4.0.13.0 identical to HD3:
                    SD1_TesterId.Text = PlhSystem.ProductSd1.LicenseStatus.TesterCustomerId.ToString();
                    SD1_requestDemoLbl.Text = "";
                    BTN_SD1_register.Visibility = Visibility.Hidden;
                }
                else
                {
                    SD1_LicState.Text = ML.Product_not_registered; // "Product not registered";
                    BTN_SD1_register.Visibility = Visibility.Visible;
                    BTN_SD1_register.Content = ML.Btn_Have_a_serial_number___en; // "Have a serial number?";
                }
            }
            else // not installed
            {
                showPageSd1 = ShowPage.NotInstalled;
                BTN_SD1_website.Content = ML.Product_Website; // "DVD-lab Studio" + " Website";
                BTN_SD1_register.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>Called when user clicks on the DVD-lab Studio tab item in the Productmanager.</summary>
        private void TI_studioSD1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the same margin scheme as the HD3 tab. Installed shows the installed panel with
            // the key row at 90. Register shows the register panel. DemoRequest and NotInstalled
            // change nothing.
            switch (showPageSd1)
            {
                case ShowPage.Installed:
                    SD1_keyRow.Height = showPageSd1 != ShowPage.Installed ? new GridLength(0) : new GridLength(90);
                    PNL_SD1_installed.Margin = showPageSd1 != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_SD1_register.Margin = showPageSd1 != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.DemoRequest:
                    break;
                case ShowPage.Register:
                    PNL_SD1_register.UpdateLayout();
                    TB_SD1_errorMsg.UpdateLayout();
                    PNL_SD1_register.Margin = showPageSd1 != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_SD1_installed.Margin = showPageSd1 != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.NotInstalled:
                    break;
                default:
                    break;
            }
        }


        void BTN_SD1_website_Click(object sender, RoutedEventArgs e)
        {
            OpenShop(); // v3.8.45
        }

        void BTN_SD1_shop_Click(object sender, RoutedEventArgs e)
        {
            OpenShop(); // v3.8.45
        }

        /// <summary>
        /// The (8,8,8,0) margin set here is overwritten with (8,8,8,8) by the tab handler that runs
        /// next.
        /// </summary>
        void BTN_SD1_register_Click(object sender, RoutedEventArgs e)
        {
            showPageSd1 = ShowPage.Register;

            PNL_SD1_register.Margin = new Thickness(8, 8, 8, 0);
            TI_studioSD1_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Pressing Return in the password box submits the form through the register handler. The
        /// null arguments are never read.
        /// </summary>
        void TB_SD1_pass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                BTN_SD1_processRegister_Click(null, null);
            }
        }

        /// <summary>
        /// Uses the same rules as the HD3 handler: the id must parse and be at least 1, and the
        /// password must have at least 5 characters. Parse errors show the same message. The worker
        /// reads internalCustIdSd1 and internalPasswordSd1, which are set here before the thread
        /// starts.
        /// </summary>
        void BTN_SD1_processRegister_Click(object sender, RoutedEventArgs e)
        {
            PNL_SD1_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGridSd.Visibility = Visibility.Visible;

            try
            {
                int custId = int.Parse(TB_SD1_custId.Text);
                if (custId < 1 || TB_SD1_pass.Password.Length < 5)
                {
                    // invalid data
                    TB_SD1_errorMsg.Text = ML.Customer_Account_ID_or_Serial_Number_incorrect;
                    //    "Invalid Customer Account ID or Serial Number";

                    PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridSd.Visibility = Visibility.Hidden;
                    return;
                }

                // valid data
                internalCustIdSd1 = custId;
                internalPasswordSd1 = TB_SD1_pass.Password;
                System.Threading.Thread loadThread = new System.Threading.Thread(LoadSd1KeyInThread);
                loadThread.Name = "Load Hard3 Key";
                loadThread.Start();
            }
            catch
            {
                // invalid data
                TB_SD1_errorMsg.Text = ML.Customer_Account_ID_or_Serial_Number_incorrect;
                //   "Invalid Customer Account ID or Serial Number";

                PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
                LoadingGridSd.Visibility = Visibility.Hidden;
                return;
            }
        }


        /// <summary>
        /// Starts the SD1 worker with the stored id and password and skips the input checks. If
        /// starting the thread fails, the error is only logged.
        /// </summary>
        public void LoadSd1Key()
        {
            try
            {
                PNL_SD1_demoRequestContent.Visibility = Visibility.Hidden;
                LoadingGridSd.Visibility = Visibility.Visible;
                var loadThread = new System.Threading.Thread(LoadSd1KeyInThread);
                loadThread.Name = "Load Hard3 Key";
                loadThread.Start();
            }
            catch (Exception err)
            {
                StaticHelperPlh.WriteLogEntry("Key: Run " + err.GetType().Name + ": " + err.Message, 1000);
            }
        }

        public delegate void LoadSd1KeyDelegate(string errTxt);
        /// <summary>
        /// Handles a failed SD1 registration in the same steps as the HD3 failure path. It uses the
        /// ProductSd1 state, the SD1 controls and the stored SD1 id and password. A valid license
        /// sets _regValid and closes the window.
        /// </summary>
        public void LoadSd1KeyInThreadResult(string errTxt) // has to be public to allow calls by thread
        {
            // Null or empty text becomes the connect-failure message. This test must come before
            // the Contains test, which would throw on null.
            if (errTxt == null || errTxt == "")
                errTxt = ML.Could_not_connect_to_server__Please_try_again_later_;
                                    // "Could not connect to server. Please try again later!";
            if (errTxt.Contains("already activated"))
                errTxt = "Your license is already activated, please wait before your computer clock goes beyond at least +25minutes from the actual time/date.";

            TB_SD1_errorMsg.Text = errTxt;
            PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGridSd.Visibility = Visibility.Hidden;

            PlhSystem.ProductSd1.CheckLicenseStateIfNeeded();
            if (PlhSystem.ProductSd1.LicenseState == ProductState.Registered)
            {
                string invalidText = StaticHelperPlh.CheckCustomerIdAndPassword(internalCustIdSd1, internalPasswordSd1);
                if (invalidText != "")
                {
                    TB_SD1_errorMsg.Text = invalidText;
                    return;
                }
                PlhSystem.ProductSd1.GenerateMailPasswordsFromPassword(internalPasswordSd1); // writes registry
            }
            else
            {
                TB_SD1_errorMsg.Text = ML.Could_not_connect_to_server__Please_try_again_later_;
                            // "Could not connect to server. Please try again later!";
            }
            // if we had an error message checkregistration checks for succesconfirmation window
            PlhSystem.ProductSd1.CheckLicenseStateIfNeeded();
            if (PlhSystem.ProductSd1.LicenseIsValid == false)
            {
                TB_SD1_errorMsg.Text = ML.Registration_not_successful_Please_check_your_data;
                                        // "Registration not successful. Please check your data!";
            }
            InitSd1Section();
            LoadingGridSd.Visibility = Visibility.Hidden;
            PlhSystem.ProductSd1.InvokeLicenseStateChangedEventByRefresh();

            // _regValid is set before Close so that RegisterModeShowDialog sees true.
            if (PlhSystem.ProductSd1.LicenseIsValid)
            {
                _regValid = true;
                Close();
            }
        }

        /// <summary>
        /// Handles a successful SD1 registration: it shows the success text, regenerates the mail
        /// passwords if registered, refreshes, rebuilds the tab and closes if the license is valid.
        /// </summary>
        public void LoadSd1KeyInThreadResultPositive(string errTxt) // has to be public to allow calls by thread
        {
            if (errTxt == null || errTxt == "")
                errTxt = ML.Registration_successful__Thank_you_;
            // "Registration successful! Thank you!";

            TB_SD1_errorMsg.Text = "";
            TB_SD1_errorMsg.Text = errTxt;
            PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGridSd.Visibility = Visibility.Hidden;

            PlhSystem.ProductSd1.CheckLicenseStateIfNeeded();
            if (PlhSystem.ProductSd1.LicenseState == ProductState.Registered)
            {
                PlhSystem.ProductSd1.GenerateMailPasswordsFromPassword(internalPasswordSd1); // writes registry
            }

            PlhSystem.ProductSd1.CheckLicenseStateIfNeeded();
            InitSd1Section();
            LoadingGridSd.Visibility = Visibility.Hidden;
            PlhSystem.ProductSd1.InvokeLicenseStateChangedEventByRefresh();

            if (PlhSystem.ProductSd1.LicenseIsValid)
            {
                _regValid = true;
                Close();
            }
        }

        /// <summary>
        /// Worker body for SD1. If the product is registered, only a matching
        /// GetRegisteredCustomerId counts as success. Otherwise RegisterWithCustomerId returns the
        /// error text, where an empty string means success.
        /// </summary>
        void LoadSd1KeyInThread()
        {
            var errorTe = "";
            if (PlhSystem.ProductSd1.LicenseState == ProductState.Registered)
            {
                errorTe = ML.Customer_Account_ID_or_Serial_Number_incorrect;
                //    "Customer Account ID or Serial Number incorrect!";
                if (internalCustIdSd1 == PlhSystem.ProductSd1.GetRegisteredCustomerId())
                {
                    PlhSystem.ProductSd1.GenerateMailPasswordsFromPassword(internalPasswordSd1);
                    errorTe = "";
                }
            }
            else
            {
                errorTe = PlhSystem.ProductSd1.RegisterWithCustomerId((uint)internalCustIdSd1, internalPasswordSd1);
            }

            if (errorTe != "")
            {
                DispatcherHelper.Invoke(new LoadSd1KeyDelegate(LoadSd1KeyInThreadResult), errorTe);
                return;
            }
            else
            {
                DispatcherHelper.Invoke(new LoadSd1KeyDelegate(LoadSd1KeyInThreadResultPositive), errorTe);
                return;
            }
        }


        /// <summary>
        /// Clears the id and password and shows the installed panel again.
        /// </summary>
        void BTN_SD1_processCancel_Click(object sender, RoutedEventArgs e)
        {
            TB_SD1_custId.Text = "";
            TB_SD1_pass.Password = "";

            showPageSd1 = ShowPage.Installed;
            TI_studioSD1_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// The tab handler does nothing for DemoRequest, so only the state field changes.
        /// </summary>
        void SD1_requestDemoLbl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            showPageSd1 = ShowPage.DemoRequest;
            TI_studioSD1_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Like the HD3 request, but without a forename. It checks the mail, a name of at least 3
        /// characters and content of at least 5, then writes the request flag and starts the sender
        /// thread.
        /// </summary>
        void BTN_SD1_processDemoReq_Click(object sender, RoutedEventArgs e)
        {
            PNL_SD1_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGridSd1DemoReq.Visibility = Visibility.Visible;
            Sd1SuccessGridDemoReq.Visibility = Visibility.Hidden;
            Sd1ErrorGridDemoReq.Visibility = Visibility.Hidden;

            try
            {
                string name = TB_SD1_dr_name.Text;
                string mail = TB_SD1_dr_mail.Text;
                string content = TB_SD1_dr_content.Text;
                name = name.Trim();
                mail = mail.Trim();
                content = content.Trim();
                if (StaticHelperPlh.IsMailAdressValid(mail) == false)
                {
                    Sd1ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                                            // "An issue has occurred. We are sorry for the trouble.";
                    PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
                    Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
                    return;
                }
                if (name.Length < 3)
                {
                    // invalid data
                    Sd1ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                    PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
                    Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
                    return;
                }
                if (content.Length < 5)
                {
                    // invalid data
                    Sd1ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                    PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
                    LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
                    Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
                    return;
                }

                try
                {
                    // The flag is written before the send, and a failure to write it is only
                    // logged.
                    writeSd1DemoRequestRegEntry();
                }
                catch (Exception err)
                {
                    StaticHelperPlh.WriteLogEntry("demoReq: Write registry " + err.GetType().Name + ": " + err.Message, 1000);
                }
                // valid data
                sd1demoReqName = name;
                sd1demoReqMail = mail;
                sd1demoReqContent = content;
                System.Threading.Thread loadThread = new System.Threading.Thread(SendSd1DemoReqInThread);
                loadThread.Name = "Load Hard3 Key";
                loadThread.Start();
            }
            catch
            {
                Sd1ErrorTbDemoReq.Text = ML.An_issue_has_occurred__We_are_sorry_for_the_trouble_;
                PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
                LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
                Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// Sends the stored SD1 values only while isSd1DemoRequestAllowed returns true. Otherwise,
        /// or on an exception, the error grid is shown. This catch writes no log entry.
        /// </summary>
        public void SendSd1DemoReq()
        {
            try
            {
                if (isSd1DemoRequestAllowed())
                {
                    PNL_SD1_demoRequestContent.Visibility = Visibility.Hidden;
                    LoadingGridSd1DemoReq.Visibility = Visibility.Visible;
                    Sd1SuccessGridDemoReq.Visibility = Visibility.Hidden;
                    Sd1ErrorGridDemoReq.Visibility = Visibility.Hidden;

                    System.Threading.Thread loadThread = new System.Threading.Thread(SendSd1DemoReqInThread);
                    loadThread.Name = "Load Hard3 Key";
                    loadThread.Start();
                }
                else
                {
                    Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
                    Sd1SuccessGridDemoReq.Visibility = Visibility.Hidden;
                    LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
                Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
                Sd1SuccessGridDemoReq.Visibility = Visibility.Hidden;
                LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
            }
        }

        public delegate void SendSd1DemoReqDelegate(string errTxt);
        /// <summary>
        /// Always shows the connect-failure message in the error grid, whatever text it is given.
        /// </summary>
        public void SendSd1DemoReqInThreadResult(string errTxt) // has to be public to allow calls by thread
        {
            PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
            errTxt = ML.Could_not_connect_to_server__Please_try_again_later_;
            // "Could not connect to server. Please try again later!";

            Sd1ErrorTbDemoReq.Text = errTxt;
            PNL_SD1_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
            Sd1SuccessGridDemoReq.Visibility = Visibility.Hidden;
            Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Shows the file-import message in the success grid and hides the form.
        /// </summary>
        public void SendSd1DemoReqInThreadResultPositive(string errTxt) // has to be public to allow calls by thread
        {
            PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
            LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
            errTxt = ML.the_next_time____you_start_the_Studio_application_you_can_use_the_file_import_feature;
                       // "The next time you start the Studio application, you can use the file import feature for 5 hours."

            Sd1SuccessTbDemoReq.Text = errTxt;
            PNL_SD1_demoRequestContent.Visibility = Visibility.Hidden;
            LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
            Sd1SuccessGridDemoReq.Visibility = Visibility.Visible;
            Sd1ErrorGridDemoReq.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sends the SD1 demo request on a worker thread. Exceptions become "TypeName: message" and
        /// lead to the failure path.
        /// </summary>
        void SendSd1DemoReqInThread()
        {
            var errorTe = "";
            try
            {
                var c = new PlhSystem.ProductSd1.DemoRequestCommunication();
                // The tag "sd1" is sent with an empty forename, since the SD1 form has no forename
                // field.
                errorTe = c.Send("http://ws.dvd3." + "\u0100" + ".net/activation/SetActivationRequest.php",
                                                        "sd1",
                                                        sd1demoReqName,
                                                        "",
                                                        sd1demoReqMail,
                                                        sd1demoReqContent);
            }
            catch (Exception err)
            {
                errorTe = err.GetType().Name + ": " + err.Message;
            }
            try
            {
                if (errorTe != "")
                {
                    DispatcherHelper.Invoke(new SendSd1DemoReqDelegate(SendSd1DemoReqInThreadResult), errorTe);
                    return;
                }
                else
                {
                    DispatcherHelper.Invoke(new SendSd1DemoReqDelegate(SendSd1DemoReqInThreadResultPositive), errorTe);
                    return;
                }
            }
            catch (Exception err)
            {
                StaticHelperPlh.WriteLogEntry("demoReq: Finish " + err.GetType().Name + ": " + err.Message, 1000);
                PNL_SD1_demoRequestContent.Visibility = Visibility.Visible;
                LoadingGridSd1DemoReq.Visibility = Visibility.Hidden;
                Sd1SuccessGridDemoReq.Visibility = Visibility.Hidden;
                Sd1ErrorGridDemoReq.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// Allowed while no request is stored: false once the flag is exactly "1".
        /// </summary>
        bool isSd1DemoRequestAllowed()
        {
            var requested = PlhSystem.ProductSd1.IniDoesAlreadyHaveRequest;
            if (requested == "1")
                return false;
            return true;
        }
        /// <summary>
        /// Once the flag is "1", isSd1DemoRequestAllowed returns false.
        /// </summary>
        void writeSd1DemoRequestRegEntry()
        {
            PlhSystem.ProductSd1.IniDoesAlreadyHaveRequest = "1";
        }


        /// <summary>
        /// If the product is not installed, the window closes. Otherwise the three demo fields are
        /// cleared and the tab returns to the installed view.
        /// </summary>
        void BTN_SD1_cancelDemoReq_Click(object sender, RoutedEventArgs e)
        {
            if (!PlhSystem.ProductSd1.IsInstalled)
            {
                Close();
                return;
            }
            TB_SD1_dr_name.Text = "";
            TB_SD1_dr_mail.Text = "";
            TB_SD1_dr_content.Text = "";

            showPageSd1 = ShowPage.Installed;
            TI_studioSD1_MouseLeftButtonUp(null, null);
        }
        #endregion


        #region TRUECOVER
        /// <summary>
        /// Rebuilds the TC tab. Trial shows the uses left from LicenseStatus.UsesLeft and an empty
        /// serial. Registered shows the serial number and hides the register button. Any other
        /// installed state shows GetTrialCount in the serial field. If the product is not
        /// installed, the website button is labelled and the register button is hidden.
        /// </summary>
        void InitTCSection()
        {
            if (PlhSystem.ProductTC.IsInstalled)
            {
                showPageTC = ShowPage.Installed;

                if (PlhSystem.ProductTC.LicenseState == ProductState.Trial)
                {
                    TC_LicState.Text = ML.Product_in_trial_mode + ".\n" + ML.You_can_use_the_product_free_for_n_uses(PlhSystem.ProductTC.LicenseStatus.UsesLeft);
                    TC_Serial.Text = "";
                    BTN_TC_register.Visibility = Visibility.Visible;
                    BTN_TC_register.Content = ML.Btn_Have_a_serial_number___en; // "Have a serial number?";
                }
                else if (PlhSystem.ProductTC.LicenseState == ProductState.Registered)
                {
                    TC_LicState.Text = ML.Product_registered;
                    TC_Serial.Text = PlhSystem.ProductTC.LicenseStatus.SerialNumber;
                    BTN_TC_register.Visibility = Visibility.Hidden;
                }
                else
                {
                    TC_LicState.Text = ML.Product_not_registered; // "Product not registered";
                    // In this branch the serial field holds the trial count rather than a serial
                    // number.
                    TC_Serial.Text = PlhSystem.ProductTC.GetTrialCount().ToString();
                    BTN_TC_register.Visibility = Visibility.Visible;
                    BTN_TC_register.Content = ML.Btn_Have_a_serial_number___en; // "Have a serial number?";
                }
            }
            else // not installed
            {  // v2.2.5.6: trueCoverX is renamed to TrueCover
                showPageTC = ShowPage.NotInstalled;
                BTN_TC_website.Content = ML.Product_Website;
                BTN_TC_register.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>Called when user clicks on the True Cover tab item in the Productmanager.</summary>
        private void TI_trueCover_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the same margin scheme as the HD3 tab, but NotInstalled calls InitTCSection
            // again, so the install state is read afresh on each click while the product counts as
            // not installed.
            switch (showPageTC)
            {
                case ShowPage.Installed:
                    PNL_TC_installed.Margin = showPageTC != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_TC_register.Margin = showPageTC != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.DemoRequest:
                    break;
                case ShowPage.Register:
                    PNL_TC_register.UpdateLayout();
                    PNL_TC_register.Margin = showPageTC != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_TC_installed.Margin = showPageTC != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.NotInstalled:
                    InitTCSection();
                    break;
                default:
                    break;
            }
        }


        void BTN_TC_website_Click(object sender, RoutedEventArgs e)
        {
            // Opens the product page for ProductTC.IdProd instead of the shop.
            OpenProductWebsite(PlhSystem.ProductTC.IdProd); // v3.8.45
        }

        void BTN_TC_shop_Click(object sender, RoutedEventArgs e)
        {
          OpenShop(); // v3.8.45
        }

        /// <summary>
        /// The margin set here is overwritten with (8,8,8,8) by the tab handler that runs next.
        /// </summary>
        void BTN_TC_register_Click(object sender, RoutedEventArgs e)
        {
            showPageTC = ShowPage.Register;

            PNL_TC_register.Margin = new Thickness(8, 8, 8, 0);
            TI_trueCover_MouseLeftButtonUp(null, null);
        }


        /// <summary>
        /// No key is checked here: the button opens the shop and closes the manager, which runs
        /// Window_Closed.
        /// </summary>
        void BTN_TC_processRegister_Click(object sender, RoutedEventArgs e)
        {
      // v3.8.45
      OpenShop();
      Close();
      return;
    }

        /// <summary>
        /// Returns the TC tab to the installed panel.
        /// </summary>
        void BTN_TC_processCancel_Click(object sender, RoutedEventArgs e)
        {
            showPageTC = ShowPage.Installed;
            TI_trueCover_MouseLeftButtonUp(null, null);
        }
        #endregion


        #region COMPRESS v2
        /// <summary>
        /// Works like InitTCSection for ProductComp2, except that the register button gets the
        /// Btn_Have_a_serial_number___de text.
        /// </summary>
        void InitComp2Section()
        {
            if (PlhSystem.ProductComp2.IsInstalled)
            {
                showPageComp2 = ShowPage.Installed;

                if (PlhSystem.ProductComp2.LicenseState == ProductState.Trial)
                {
                    Comp2_LicState.Text = ML.Product_in_trial_mode + ".\n" + ML.You_can_use_the_product_free_for_n_uses(PlhSystem.ProductComp2.LicenseStatus.UsesLeft);
                    Comp2_Serial.Text = "";
                    BTN_C_register.Visibility = Visibility.Visible;
                    BTN_C_register.Content = ML.Btn_Have_a_serial_number___de; // "Haben Sie eine Seriennummer?";
                }
                else if (PlhSystem.ProductComp2.LicenseState == ProductState.Registered)
                {
                    Comp2_LicState.Text = ML.Product_registered;
                    Comp2_Serial.Text = PlhSystem.ProductComp2.LicenseStatus.SerialNumber;
                    BTN_C_register.Visibility = Visibility.Hidden;
                }
                else
                {
                    Comp2_LicState.Text = ML.Product_not_registered; // "Product not registered";
                    Comp2_Serial.Text = PlhSystem.ProductComp2.GetTrialCount().ToString();
                    BTN_C_register.Visibility = Visibility.Visible;
                    BTN_C_register.Content = ML.Btn_Have_a_serial_number___de; // "Haben Sie eine Seriennummer?";
                }
            }
            else // not installed
            {
                showPageComp2 = ShowPage.NotInstalled;
                BTN_C_website.Content = ML.Product_Website; // "Product Website";
                BTN_C_register.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>Called when user clicks on the Compress tab item in the Productmanager.</summary>
        private void TI_compress_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the same margin scheme as the TC tab, and NotInstalled calls InitComp2Section
            // again on each click.
            switch (showPageComp2)
            {
                case ShowPage.Installed:
                    PNL_C_installed.Margin = showPageComp2 != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_C_register.Margin = showPageComp2 != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.DemoRequest:
                    break;
                case ShowPage.Register:
                    PNL_C_register.UpdateLayout();
                    PNL_C_register.Margin = showPageComp2 != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_C_installed.Margin = showPageComp2 != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.NotInstalled:
                    InitComp2Section();
                    break;
                default:
                    break;
            }
        }


        void BTN_C_website_Click(object sender, RoutedEventArgs e)
        {
            // Opens the product page for ProductComp2.IdProd.
            OpenProductWebsite(PlhSystem.ProductComp2.IdProd); // v3.8.45
        }

        void BTN_C_shop_Click(object sender, RoutedEventArgs e)
        {
            OpenShop(); // v3.8.45
        }

        void BTN_C_register_Click(object sender, RoutedEventArgs e)
        {
            showPageComp2 = ShowPage.Register;

            PNL_C_register.Margin = new Thickness(8, 8, 8, 0);
            TI_compress_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Pressing Return calls the register handler, which opens the shop and closes the window.
        /// </summary>
        void TB_C_pass_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                BTN_C_processRegister_Click(null, null);
            }
        }

        /// <summary>
        /// Opens the shop and closes the manager without reading any input.
        /// </summary>
        void BTN_C_processRegister_Click(object sender, RoutedEventArgs e)
        {
      OpenShop();
      Close();
      return;
    }

        void BTN_C_processCancel_Click(object sender, RoutedEventArgs e)
        {
            showPageComp2 = ShowPage.Installed;
            TI_compress_MouseLeftButtonUp(null, null);
        }
        #endregion


        #region RECODE
        /// <summary>
        /// Works like InitTCSection for ProductR: uses left in trial, the serial number when
        /// registered, and the trial count in any other installed state.
        /// </summary>
        void InitRSection()
        {
            if (PlhSystem.ProductR.IsInstalled)
            {
                showPageR = ShowPage.Installed;

                if (PlhSystem.ProductR.LicenseState == ProductState.Trial)
                {
                    R_LicState.Text = ML.Product_in_trial_mode + ".\n" + ML.You_can_use_the_product_free_for_n_uses(PlhSystem.ProductR.LicenseStatus.UsesLeft);
                    R_Serial.Text = "";
                    BTN_R_register.Visibility = Visibility.Visible;
                    BTN_R_register.Content = ML.Btn_Have_a_serial_number___en; // "Have a serial number?";
                }
                else if (PlhSystem.ProductR.LicenseState == ProductState.Registered)
                {
                    R_LicState.Text = ML.Product_registered;
                    R_Serial.Text = PlhSystem.ProductR.LicenseStatus.SerialNumber;
                    BTN_R_register.Visibility = Visibility.Hidden;
                }
                else
                {
                    R_LicState.Text = ML.Product_not_registered; // "Product not registered";
                    R_Serial.Text = PlhSystem.ProductR.GetTrialCount().ToString();
                    BTN_R_register.Visibility = Visibility.Visible;
                    BTN_R_register.Content = ML.Btn_Have_a_serial_number___en; // "Have a serial number?";
                }
            }
            else // not installed
            {
                showPageR = ShowPage.NotInstalled;
                BTN_R_website.Content = ML.Product_Website; // "Product" + " Website";
                BTN_R_register.Visibility = Visibility.Hidden;
            }
        }


        /// <summary>Called when user clicks on the Recode tab item in the Productmanager.</summary>
        private void TI_Recode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the same margin scheme as the TC tab, and NotInstalled calls InitRSection again
            // on each click.
            switch (showPageR)
            {
                case ShowPage.Installed:
                    PNL_R_installed.Margin = showPageR != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_R_register.Margin = showPageR != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.DemoRequest:
                    break;
                case ShowPage.Register:
                    PNL_R_register.UpdateLayout();
                    PNL_R_register.Margin = showPageR != ShowPage.Register ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    PNL_R_installed.Margin = showPageR != ShowPage.Installed ? new Thickness(0, 0, 0, -2000) : new Thickness(8, 8, 8, 8);
                    break;
                case ShowPage.NotInstalled:
                    InitRSection();
                    break;
                default:
                    break;
            }
        }


        void BTN_R_website_Click(object sender, RoutedEventArgs e)
        {
            // Opens the product page for ProductR.IdProd.
            OpenProductWebsite(PlhSystem.ProductR.IdProd); // v3.8.45
        }

        void BTN_R_shop_Click(object sender, RoutedEventArgs e)
        {
            OpenShop(); // v3.8.45
        }

        void BTN_R_register_Click(object sender, RoutedEventArgs e)
        {
            showPageR = ShowPage.Register;

            PNL_R_register.Margin = new Thickness(8, 8, 8, 0);
            TI_Recode_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Opens the shop and closes the manager, and no key is processed here.
        /// </summary>
        void BTN_R_processRegister_Click(object sender, RoutedEventArgs e)
        {
      // v4.0.24.32
      OpenShop(); // v3.8.45
      Close();
      return;
    }

        /// <summary>
        /// Returns the R tab to the installed panel.
        /// </summary>
        void BTN_R_processCancel_Click(object sender, RoutedEventArgs e)
        {
            showPageR = ShowPage.Installed;
            TI_Recode_MouseLeftButtonUp(null, null);
        }
        #endregion
    } // end partial class window
} // end namespace
