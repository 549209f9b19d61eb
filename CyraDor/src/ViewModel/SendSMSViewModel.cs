/*
 * Holds the draft of one text message: the phone to send through, the contact to send to, and the
 * text. SendSMSAsync copies the text, sends it on a pool thread through MDPushClient, and passes
 * the outcome to a callback.
 */
using MDPush;
using System;
using System.Threading.Tasks;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// A text message to send through a phone to one contact.
    /// </summary>
    public class SendSMSViewModel : CObject
    {
        public class Contact
        {
            public string Name { get; set; }
            public string Phone { get; set; }
        }

        public SendSMSViewModel(IMDDevice phone, Contact contactInfo)
        {
            Phone = phone;
            ContactInfo = contactInfo;
            // Text starts empty rather than null, so a message sent without editing is empty text.
            Text = string.Empty;
        }

        public IMDDevice Phone
        {
            get { return (IMDDevice)GetValue("Phone"); }
            private set { SetValue("Phone", value); }
        }

        public Contact ContactInfo
        {
            get { return (Contact)GetValue("ContactInfo"); }
            private set { SetValue("ContactInfo", value); }
        }

        public string Text
        {
            get { return (string)GetValue("Text"); }
            set { SetValue("Text", value); }
        }

        /// <summary>
        /// Sends on a pool thread; done gets the result there.
        /// </summary>
        public void SendSMSAsync(Action<bool> done)
        {
            // Text is read here on the caller's thread, so edits made after the call do not change
            // the message being sent.
            var text = Text;
            Task.Factory.StartNew(() =>
            {
                bool result;
                try
                {
                    // Any exception thrown here, including one from a null Phone or ContactInfo,
                    // becomes a false result.
                    result = MDPushClient.DefaultClient.SendSMS(Phone.DeviceId, ContactInfo.Phone, text);
                }
                catch
                {
                    result = false;
                }
                // done is called once on the pool thread whether the send succeeds or fails, so a
                // callback that touches the UI must switch back to the UI thread.
                done(result);
            });
        }
    }
}
