using CyraDor.Model;
using MDPush;
using System;
using System.Threading.Tasks;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// The signed-in user. Id names the user's history folder.
    /// </summary>
    public class UserViewModel : CObject
    {
        public event EventHandler LoginOuted;

        public string Id
        {
            get { return (string)GetValue("Id"); }
            set { SetValue("Id", value); }
        }

        /// <summary>
        /// Signs this device in for the user, then opens the push listener (retrying in the
        /// background) and publishes the device on the LAN.
        /// </summary>
        public void Login(string userId)
        {
            var client = MDPushClient.DefaultClient;
            client.Authorize(userId);
            Id = userId;
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.Login, "");
            Task.Factory.StartNew(() =>
            {
                client.BuildPushListener(3);
                try
                {
                    client.PublishUPnPDevice();
                }
                catch
                {
                }
            });
        }

        public void Logout()
        {
            try
            {
                MDPushClient.DefaultClient.ReleaseAuthorize();
            }
            catch
            {
            }
            if (LoginOuted != null)
            {
                LoginOuted(this, EventArgs.Empty);
            }
        }
    }
}
