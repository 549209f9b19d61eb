/*
 * Turns a mirrored notice into bindable fields and offers commands to silence its app or answer
 * its text message. OnContentsChanged reads only the first content item: its Content becomes Text,
 * and its JSON ContentInfo fills AppInfo, Token, Title and, when a phone is present, ContactInfo
 * and ReplyCommand. ForbidNotificationCommand posts through NotificationCenter.Default to whoever
 * listens. ReplySMSCommand opens a SendSMSWindow for a new SendSMSViewModel built from the
 * record's From device and contact.
 */
using CyraDor.Model;
using CyraDor.View;
using Newtonsoft.Json.Linq;
using System.Windows.Input;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// A notification mirrored from a phone. Its content is the notice's text; its content_info
    /// holds the app (package_name, app_name), the mirroring session's token, the title and, for a
    /// text message, the sender's phone and name.
    /// </summary>
    public class MirrorRecord : Record
    {
        public MirrorRecord()
        {
            Type = RecordType.Mirror;
            // ForbidCommand exists for every record, but ReplyCommand is set only when a phone is
            // parsed, so it stays null for other notices.
            ForbidCommand = new ForbidNotificationCommand(this);
        }

        public class ApplicationInfo
        {
            public string PackageName { get; set; }
            public string AppName { get; set; }
        }

        public ApplicationInfo AppInfo
        {
            get { return (ApplicationInfo)GetValue("AppInfo"); }
            set { SetValue("AppInfo", value); }
        }

        public string Token
        {
            get { return (string)GetValue("Token"); }
            set { SetValue("Token", value); }
        }

        public string Title
        {
            get { return (string)GetValue("Title"); }
            set { SetValue("Title", value); }
        }

        public string Text
        {
            get { return (string)GetValue("Text"); }
            set { SetValue("Text", value); }
        }

        /// <summary>
        /// The sender of a mirrored text message; null for other notices.
        /// </summary>
        public SendSMSViewModel.Contact ContactInfo
        {
            get { return (SendSMSViewModel.Contact)GetValue("ContactInfo"); }
            set { SetValue("ContactInfo", value); }
        }

        public ICommand ReplyCommand
        {
            get { return (ICommand)GetValue("ReplyCommand"); }
            set { SetValue("ReplyCommand", value); }
        }

        public ICommand ForbidCommand
        {
            get { return (ICommand)GetValue("ForbidCommand"); }
            set { SetValue("ForbidCommand", value); }
        }

        public override void TransferAsync()
        {
            // A mirrored notice has nothing to download: its arrival is the whole transfer, so it
            // logs a success and goes straight to TransferState.Success.
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.ReceiveMirror, "成功");
            TransferState = TransferState.Success;
        }

        protected override void OnContentsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnContentsChanged(e);
            // An empty collection returns early, so the fields keep their earlier values.
            if (Contents.Count <= 0)
            {
                return;
            }
            // Text is set before parsing, so it still shows when ContentInfo is not valid JSON.
            // Any items after the first are ignored.
            Text = Contents[0].Content;
            // A parse or cast failure is swallowed, and every field after the failing step keeps
            // its old value.
            try
            {
                var info = JObject.Parse(Contents[0].ContentInfo);
                // A missing key gives a null name, because JObject's indexer returns null and
                // casting a null token to string yields null.
                AppInfo = new ApplicationInfo { PackageName = (string)info["package_name"], AppName = (string)info["app_name"] };
                Token = (string)info["token"];
                Title = (string)info["title"];
                var phone = (string)info["phone"];
                // Only a non-empty phone marks a text message. For example, {"phone":"123"}
                // creates the contact and the reply command, while a missing or empty phone leaves
                // both unchanged.
                if (!string.IsNullOrEmpty(phone))
                {
                    ContactInfo = new SendSMSViewModel.Contact { Name = (string)info["contact_name"], Phone = phone };
                    ReplyCommand = new ReplySMSCommand(this);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Turns off the notices of the record's app: posts "ForbiddenNotification".
    /// </summary>
    class ForbidNotificationCommand : CommandBase
    {
        private MirrorRecord record;

        public ForbidNotificationCommand(MirrorRecord record)
        {
            this.record = record;
        }

        protected override void Execute(object parameter)
        {
            base.Execute(parameter);
            // Without AppInfo, for example when ContentInfo failed to parse, there is no package
            // name to post, so nothing happens.
            if (record.AppInfo != null)
            {
                // This runs synchronously on the caller's thread and reaches only listeners of
                // this name whose handlers accept ForbiddenEventArgs, with the record as sender.
                NotificationCenter.Default.PostNotification("ForbiddenNotification", record, new ForbiddenEventArgs(record.AppInfo.PackageName));
            }
        }
    }

    /// <summary>
    /// Opens the SMS reply window for a mirrored text message, sending through its phone.
    /// </summary>
    class ReplySMSCommand : CommandBase
    {
        private MirrorRecord record;

        public ReplySMSCommand(MirrorRecord record)
        {
            this.record = record;
        }

        protected override void Execute(object parameter)
        {
            base.Execute(parameter);
            var window = new SendSMSWindow();
            // record.From is the device the notice came from, so the reply goes back through that
            // phone to the parsed contact.
            window.Setup(new SendSMSViewModel(record.From, record.ContactInfo));
            // Show returns at once, so several reply windows can be open together.
            window.Show();
        }
    }
}
