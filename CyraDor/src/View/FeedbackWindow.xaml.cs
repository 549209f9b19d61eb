/*
 * Collects feedback text and contact details and passes both to the push client's Feedback call on
 * a background thread, then closes the window at once without waiting for that call.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyraDor.View
{
    public partial class FeedbackWindow : Window
    {
        public FeedbackWindow()
        {
            InitializeComponent();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Both fields must hold non-whitespace text; otherwise the click does nothing and the
            // window stays open.
            if (!string.IsNullOrWhiteSpace(this.txtContent.Text)
                && !string.IsNullOrWhiteSpace(this.txtContact.Text))
            {
                var content = this.txtContent.Text;
                var contact = this.txtContact.Text;
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    // Any exception from the send is swallowed, so the user sees no result either
                    // way.
                    try
                    {
                        MDPush.MDPushClient.DefaultClient.Feedback(content, contact);
                    }
                    catch
                    {
                    }
                }))
                { Name = "thread_feedback", IsBackground=true }.Start();
                this.Close();
            }
        }
    }
}
