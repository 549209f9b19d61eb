/*
 * Lets the user edit and send an SMS reply held by a SendSMSViewModel. Setup must run first: it
 * stores the view model, sets the title and text, and attaches the change handler that enables the
 * send button only for non-blank text. Sending detaches that handler, shows a busy indicator and
 * passes a callback to the view model, which closes the window on success or restores the editing
 * state on failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CyraDor.ViewModel;

namespace CyraDor.View
{
    /// <summary>
    /// SendSMSWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SendSMSWindow : Window
    {
        private SendSMSViewModel vm;

        public SendSMSWindow()
        {
            InitializeComponent();
        }

        public void Setup(SendSMSViewModel sendSMSViewModel)
        {
            this.vm = sendSMSViewModel;

            // The title shows name and phone when a name exists, otherwise just the phone.
            if (!string.IsNullOrEmpty(sendSMSViewModel.ContactInfo.Name))
            {
                this.Title = string.Format("回复短信：{0}({1})", sendSMSViewModel.ContactInfo.Name, sendSMSViewModel.ContactInfo.Phone);
            }
            else
            {
                this.Title = string.Format("回复短信：{0}", sendSMSViewModel.ContactInfo.Phone);
            }
            this.txtContent.Text = sendSMSViewModel.Text;
            txtContent.Focus();

            txtContent.TextChanged += txtContent_TextChanged;
        }

        void txtContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.btnSend.IsEnabled = !string.IsNullOrWhiteSpace(this.txtContent.Text);
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtContent.Text))
            {
                return;
            }

            // The handler is detached while sending so that edits cannot re-enable the button; the
            // failure branch reattaches it.
            this.txtContent.TextChanged -= txtContent_TextChanged;
            this.txtStatus.Visibility = System.Windows.Visibility.Collapsed;
            this.waitSending.Visibility = Visibility.Visible;
            this.waitSending.Animating = true;

            this.btnSend.IsEnabled = false;
            this.vm.Text = this.txtContent.Text;
            // Both branches go through the Dispatcher before touching controls, as the callback is
            // not assumed to run on the UI thread.
            this.vm.SendSMSAsync(result =>
            {
                if (result)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Close();
                        }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.txtStatus.Visibility = System.Windows.Visibility.Visible;
                            this.btnSend.IsEnabled = true;

                            this.waitSending.Visibility = Visibility.Collapsed;
                            this.waitSending.Animating = false;

                            txtContent.TextChanged += txtContent_TextChanged;
                        }));
                }
            });
        }
    }
}
