/*
 * Checks whether the web service can be used and turns service response codes and messages into
 * user messages. GetStatus stores its result in LastWebServiceStatus together with the media and
 * support URLs, and copies the online codes into ApplicationDef on a worker thread. The
 * CheckResponseInfo overloads all lead to ShowResponseError, which remembers the last code and
 * message so a repeated error is not shown twice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using TORBENIX.Basics;
using MediaInfo = TORBENIX.Services.MediaInfo;
using System.Linq;

namespace TORBENIX.Services
{
  public class ServicesHelper
  {
    public delegate void CheckForUpdateType();

    static List<string> hash_ignore;
    private static bool statusRequested;
    private static bool cancel;
    public static event EventHandler ForceEnterPassword;
    public static event EventHandler RequestNewPassword;

    public static CheckForUpdateType CheckForUpdate;

    public static WebServiceStatus LastWebServiceStatus;

    public static string LastMediaUrl
    {
      get;
      private set;
    }
    public static string LastSupportUrl
    {
      get;
      private set;
    }

    /// <summary>
    /// GetIsNetworkAvailable only reports whether some network interface is up, not whether the
    /// service can be reached.
    /// </summary>
    public static bool IsIntenetAvailable()
    {
      return NetworkInterface.GetIsNetworkAvailable();
    }

    ///<summary>
    /// Gets the Webservice current availability and publishes the status information
    /// </summary>
    public static WebServiceStatus GetStatus()
    {
      try
      {
        WebServiceStatus webServiceStatus = null;

        // With no trial days left, the status is created disabled. That skips the loop below,
        // which requires a null status.
        if (AppSettings.UserData.TrialDaysRemaining <= 0)
        {
          webServiceStatus = new WebServiceStatus();
          webServiceStatus.AllowUserInput = true;
          webServiceStatus.DisableService = true;

          AppSettings.UserData.LicenceExpired = true;
        }
        else
        {
          AppSettings.UserData.LicenceExpired = false;
        }

        // The loop runs at most once, because the status is created in the first pass and both
        // branches leave it non-null. When cancel is already true, the method ends with a null
        // status.
        while (ServicesHelper.cancel != true && webServiceStatus == null)
        {
          if (webServiceStatus == null)
          {
            webServiceStatus = new WebServiceStatus();
          }

          if (ServicesHelper.IsIntenetAvailable() == true)
          {
            StaticService.GetStatusRequest(out webServiceStatus.Response);

            webServiceStatus.AllowUserInput = true;
            webServiceStatus.DisableService = false;

            ServicesHelper.LastMediaUrl = StaticService.GetMediaUrl();
            ServicesHelper.LastSupportUrl = StaticService.GetSupportUrl();

            break;
          }
          else
          {
  
            // Without a network the status keeps a null Response, so the worker thread changes no
            // online codes.
            webServiceStatus.AllowUserInput = true;
            webServiceStatus.DisableService = false;
          }
        }
        LastWebServiceStatus = webServiceStatus;

        // Item 0's response code goes to Webservice_SystemOnline and item 1's to
        // Webservice_AppOnline. The second constructor argument is the maximum stack size, where 0
        // means the default.
        System.Threading.Thread status_thread = new System.Threading.Thread(() => {
          if (webServiceStatus != null && webServiceStatus.Response != null && webServiceStatus.Response.Items != null) {
            if (webServiceStatus.Response.Items.Count > 0) {
              ApplicationDef.Webservice_SystemOnline = Convert.ToInt32(webServiceStatus.Response.Items[0].ResponseCode);

              if (webServiceStatus.Response.Items.Count > 1) {
                ApplicationDef.Webservice_AppOnline = Convert.ToInt32(webServiceStatus.Response.Items[1].ResponseCode);
              }
            }
          }
        }, 0);

        status_thread.Start();
        // Join waits at most 10000 ms, so the status can be returned before the online codes are
        // written.
        status_thread.Join(10000);

        return webServiceStatus;
      }
      catch (Exception)
      {
      }

      // Any exception in the status check yields null.
      return null;
    }

    ///<summary>
    /// Gets current Certificate PublicKey listing
    /// </summary>
    public static string GetCertList()
    {
      try
      {
        return GlobalDef.Webservice_Service_Certificates;
      }
      catch (Exception)
      {
      }
      return null;
    }

    internal static bool ValidateServerCertificate(object sender, object certificate, object chain, SslPolicyErrors sslPolicyErrors)
    {
      // Accepts a certificate only when the SSL policy check reported no errors.
      return sslPolicyErrors == SslPolicyErrors.None;
    }

    public static bool CheckResponseInfo(Support.ResponseInfo info)
    {
      return ServicesHelper.CheckResponseInfo(info, true);
    }

    public static bool CheckResponseInfo(Support.ResponseInfo info, bool showMsgBox)
    {
      if (info != null)
      {
        return ServicesHelper.ShowResponseError(Convert.ToInt32(info.errorCode), info.errorData, null, showMsgBox);
      }
      return false;
    }

    public static bool CheckResponseInfo(Support.ResponseInfo info, string productName)
    {
      return ServicesHelper.CheckResponseInfo(info, productName, true);
    }

    /// <summary>
    /// Returns false without showing anything when info or productName is null.
    /// </summary>
    public static bool CheckResponseInfo(Support.ResponseInfo info, string productName, bool showMsgBox)
    {
      if (info != null && productName != null)
      {
        return ServicesHelper.ShowResponseError(Convert.ToInt32(info.errorCode), info.errorData, productName, showMsgBox);
      }
      return false;
    }

    public static bool CheckResponseInfo(MediaInfo.ResponseInfo info)
    {
      return ServicesHelper.CheckResponseInfo(info, true);
    }

    public static bool CheckResponseInfo(MediaInfo.ResponseInfo info, bool showMsgBox)
    {
      if (info != null)
      {
        return ServicesHelper.ShowResponseError(Convert.ToInt32(info.responseCode), info.responseMsg, null, showMsgBox);
      }
      return false;
    }

    /// <summary>
    /// Last code and message passed to ShowResponseError, shared by every overload and both service
    /// types.
    /// </summary>
    public static string responseMsg { get; internal set; }

    public static int responseCode { get; internal set; }

    /// <summary>
    /// Returns true when the message is empty, which marks success. A new code or message with text
    /// is stored, shown if showMsgBox is set, and gives false. Example: (5, "Expired") shows a box
    /// and returns false, a second (5, "Expired") returns false silently, and (0, "") returns true.
    /// A pair first seen with showMsgBox false is not shown by a later identical call with true.
    /// </summary>
    private static bool ShowResponseError(int code, string message, string productName, bool showMsgBox)
    {
      if (ServicesHelper.responseCode != code || ServicesHelper.responseMsg != message)
      {
        ServicesHelper.responseCode = code;
        ServicesHelper.responseMsg = message;
        string text = message;
        if (text != null && text != "")
        {
          if (productName != null)
          {
            text = productName + ": " + text;
          }
          if (showMsgBox == true)
          {
            Messages.InformationMessageBox(text);
          }
          return false;
        }
      }
      // an error already shown is not shown again, but it is still an error
      return string.IsNullOrEmpty(message);
    }

    ///<summary>
    /// Provides user interface friendly erro messages
    /// </summary>
    public static string GetErrorMessage(Support.ResponseInfo info)
    {
      if (info != null)
      {
        return info.errorData;
      }
      return null;
    }

    ///<summary>
    /// Provides user interface friendly erro messages
    /// </summary>
    public static string GetErrorMessage(MediaInfo.ResponseInfo info)
    {
      if (info != null)
      {
        return info.responseMsg;
      }
      return null;
    }
  }
}
