/*
 * A small dialog that asks for automatic chapters either by spacing in minutes or by a total
 * count. Each entry is checked to be a whole number of at least 1 and then passed to the video
 * controller's CallbackAutoChapters, with the other argument set to 0, before the window closes.
 * Keystrokes in both boxes are filtered to digits through PreviewTextInput. The window also closes
 * itself when it loses activation, and WindowIsClosing keeps that from happening once a close is
 * already under way.
 */
using TORBENIX.Gui;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

using Microsoft.Windows.Shell;

using TORBENIX.Basics;


/// <summary>
///		Chapter auto Generator UI
/// </summary>

namespace TORBENIX.Gui._2Recordings
{
	public partial class ChapterAutoWnd : Window
	{
        /// <summary>
        /// Set to true in Window_Closing so that Window_Deactivated does not call Close a second
        /// time once closing has begun.
        /// </summary>
        private bool WindowIsClosing;

        public ChapterAutoWnd()
        {
            InitializeComponent();
            
            WindowIsClosing = false;
        }



        /// <summary>
        /// Spacing mode. The value (minutes) must parse as an int and be at least 1. It goes to
        /// CallbackAutoChapters as the first argument, with a count of 0.
        /// </summary>
        private void SubmitMinAutoChp_Click(object sender, RoutedEventArgs e)
        {
            int min = 0;

            // TryParse covers input that the keystroke filter does not block, such as an empty
            // box, which makes TryParse fail.
            if (!int.TryParse(AutoChpMinRange.Text, out min))
            {
                DialogBox.Show("Please enter a valid number", MessageBoxButtonEx.OK);
                return;
            }

            // TryParse accepts "0", so zero is rejected here explicitly. For example, "15" passes
            // and leads to CallbackAutoChapters(15, 0).
            if(min < 1)
            {
                DialogBox.Show("Please enter a spacing greater than 0", MessageBoxButtonEx.OK);
                return;
            }

            App.Ext.VideoController.CallbackAutoChapters(min, 0);
            this.Close();
        }


        /// <summary>
        /// Closes without calling the controller, so no chapters are created.
        /// </summary>
        private void SubmitNoneAutoChp_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Count mode mirrors spacing mode but passes the value as the second argument. For
        /// example, "12" becomes CallbackAutoChapters(0, 12).
        /// </summary>
        private void SubmitAmountAutoChp_Click(object sender, RoutedEventArgs e)
        {
            int amount = 0;

            if (!int.TryParse(AutoChpAmount.Text, out amount))
            {
                DialogBox.Show("Please enter a valid number", MessageBoxButtonEx.OK);
                return;
            }

            if (amount < 1)
            {
                DialogBox.Show("Please enter a number greater than 0", MessageBoxButtonEx.OK);
                return;
            }

            App.Ext.VideoController.CallbackAutoChapters(0, amount);
            this.Close();
        }


		/// <summary>
		/// Text is allowed only if it holds no character outside 0-9: "7" gives true and "7a" gives
		/// false. An empty string has nothing to match, so it gives true.
		/// </summary>
		private static bool IsTextAllowed(string text) { 
			Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text 
			return !regex.IsMatch(text); 
        }


        private void AutoChpMinRange_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
			// Setting Handled to true drops the typed characters before the TextBox receives them.
			e.Handled = !IsTextAllowed(e.Text); 
        }


        private void AutoChpAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
			e.Handled = !IsTextAllowed(e.Text); 
        }


        private void BTN_close_Click(object sender, RoutedEventArgs e) 
        { 
            this.Close(); 
        }


        private void Window_Closing(object sender, CancelEventArgs e)
        {
            WindowIsClosing = true;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Deactivation can still arrive after Window_Closing has run, and closing again at
            // that point must be avoided.
            if (WindowIsClosing)
                return;

            // Clicking into any other window dismisses this dialog without applying anything.
            if (!this.IsActive)
            {
                this.Close();

            }

        }

    }
    
}
