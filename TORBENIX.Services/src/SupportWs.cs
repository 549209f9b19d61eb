/*
 * Static wrappers around StaticService: each copies its arguments into a request object, makes the
 * call and returns the service's out value. Every wrapper catches all exceptions and returns null,
 * so null stands both for a failed call and for a service that returned nothing, and callers
 * cannot tell them apart. Nothing is retried or logged here. Other classes call SendReport from
 * their own catch blocks, and because it cannot throw either, reporting one failure does not raise
 * a second.
 */
using System;
using TORBENIX.Basics;
using TORBENIX.Services.Support;

namespace TORBENIX.Services
{
  public class SupportWs
  {
    SupportService service;
    bool serviceFailed;

    static System.Exception lastException = null;

    /// <summary>
    /// Each instance creates its own SupportService client, which the static methods below do not
    /// use; they go through StaticService.
    /// </summary>
    public SupportWs()
    {
      service = new SupportService();
    }

    public static string GetSignedLicence(string guid, int product_ID, int customer_ID, string password, string serialNumber, out ResponseInfo error)
    {
      // error is set before the call because the catch path returns without assigning it, and an
      // out parameter must be assigned on every return.
      error = null;
      try
      {
        return StaticService.GetSignedLicenceRequest(new GetSignedLicenceRequest
        {
          guid = guid,
          product_ID = product_ID,
          customer_ID = customer_ID,
          password = password,
          serialNumber = serialNumber
        }, out error);
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// Returns the licence array exactly as the service sent it, or null when the call throws.
    /// </summary>
    public static LicenceResponse[] GetLicence(string guid, int product_ID, int customer_ID, string password)
    {
      try
      {
        LicenceResponse[] response;
        StaticService.GetLicenceRequest(new GetLicenceRequest
        {
          guid = guid,
          product_ID = product_ID,
          customer_ID = customer_ID,
          password = password
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// flagOnlineReg and serialNumber are copied into the request unchanged; the result is null
    /// when the call throws.
    /// </summary>
    public static StringResponse GetOfflineLicenceKey(string guid, int product_ID, int customer_ID, string password, string serialNumber, bool flagOnlineReg)
    {
      try
      {
        StringResponse response;
        StaticService.GetOfflineLicenceKeyRequest(new GetOfflineLicenceKeyRequest
        {
          guid = guid,
          product_ID = product_ID,
          customer_ID = customer_ID,
          password = password,
          serialNumber = serialNumber,
          flagOnlineReg = flagOnlineReg
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// Returns the service's ResponseInfo, which a caller can pass to
    /// ServicesHelper.CheckResponseInfo; null means the call threw or no answer came.
    /// </summary>
    public static ResponseInfo SelectLicence(string guid, int product_ID, int customer_ID, string password, string pc_ID, int user_ID, int InvoicePosition_ID)
    {
      try
      {
        ResponseInfo response;
        StaticService.SelectLicenceRequest(new SelectLicenceRequest
        {
          guid = guid,
          product_ID = product_ID,
          customer_ID = customer_ID,
          password = password,
          pc_ID = pc_ID,
          user_ID = user_ID,
          InvoicePosition_ID = InvoicePosition_ID
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// The ResponseInfo comes back as the service sent it, and any exception gives null.
    /// </summary>
    public static ResponseInfo RequestCustomerPassword(string guid, int product_ID, string email)
    {
      try
      {
        ResponseInfo response;
        StaticService.RequestCustomerPasswordRequest(new RequestCustomerPasswordRequest
        {
          guid = guid,
          product_ID = product_ID,
          email = email
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// knownVersion is passed through unchanged. DeviceInfoService.UpdateDeviceData builds the same
    /// request type itself, setting only DeviceType and KnownVersion.
    /// </summary>
    public static QueryResponse GetDeviceList(string guid, int product_ID, DeviceType type, LanguageCode language, int knownVersion)
    {
      try
      {
        QueryResponse response;
        StaticService.GetDeviceListRequest(new GetDeviceListRequest
        {
          guid = guid,
          product_ID = product_ID,
          DeviceType = type,
          language = language,
          KnownVersion = knownVersion
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    public static StringResponse GetParameters(string guid, int product_ID, int customer_ID, string password)
    {
      try
      {
        StringResponse response;
        StaticService.GetParametersRequest(new GetParametersRequest
        {
          guid = guid,
          product_ID = product_ID,
          customer_ID = customer_ID,
          password = password
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// PromoInfoHelper.RequestOemInfo calls this with a null guid, its reseller ID as oem_ID, zero
    /// for the handling, receiver and product IDs, and a data length as amountFunctionCalls.
    /// </summary>
    public static QueryResponse GetOemInfo(string guid, int oem_ID, FunctionType function, int handling_ID, int receiver_ID, int product_ID, int amountFunctionCalls)
    {
      try
      {
        QueryResponse response;
        StaticService.GetOemInfoRequest(new GetOemInfoRequest
        {
          guid = guid,
          oem_ID = oem_ID,
          function = function,
          handling_ID = handling_ID,
          receiver_ID = receiver_ID,
          product_ID = product_ID,
          amountFunctionCalls = amountFunctionCalls
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    public static StringResponse GetAllResellers(string guid, int product_ID)
    {
      try
      {
        StringResponse response;
        StaticService.GetAllResellersRequest(new GetAllResellersRequest
        {
          guid = guid,
          product_ID = product_ID
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    public static StringResponse GetSupportVideo(string guid, LanguageCode language, SearchOperatorType searchOperator, string searchString, int product_ID)
    {
      try
      {
        StringResponse response;
        StaticService.GetSupportVideoRequest(new GetSupportVideoRequest
        {
          guid = guid,
          language = language,
          searchOperator = searchOperator,
          searchString = searchString,
          product_ID = product_ID
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    public static QueryResponse GetUpdateInfo(string guid, int product_ID, LanguageCode language, int oem_ID)
    {
      try
      {
        QueryResponse response;
        StaticService.GetUpdateInfoRequest(new GetUpdateInfoRequest
        {
          guid = guid,
          product_ID = product_ID,
          language = language,
          oem_ID = oem_ID
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// Called from catch blocks across the services with a null guid and priority 2. Since failures
    /// here only return null, a report that cannot be sent is silently dropped.
    /// </summary>
    public static StringResponse SendReport(string guid, string subject, string text, ReportFormat format, ReportTo to, int priority, string addressor, ReportType type, string logName)
    {
      try
      {
        StringResponse response;
        StaticService.SendReportRequest(new SendReportRequest
        {
          guid = guid,
          subject = subject,
          text = text,
          format = format,
          to = to,
          priority = priority,
          addressor = addressor,
          type = type,
          logName = logName
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    public static StringResponse SendUserDevices(string guid, int user_ID, ArrayOfDeviceIds deviceIdArr)
    {
      try
      {
        StringResponse response;
        StaticService.SendUserDevicesRequest(new SendUserDevicesRequest
        {
          guid = guid,
          user_ID = user_ID,
          deviceIdArr = deviceIdArr
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// StatsHelper.SendStatsOnExport passes one function name, a call count of 1 and the current
    /// language index.
    /// </summary>
    public static StringResponse SendStats(string guid, int product_ID, ArrayOfString functions, int amountFunctionCalls, int language_ID)
    {
      try
      {
        StringResponse response;
        StaticService.SendStatsRequest(new SendStatsRequest
        {
          guid = guid,
          product_ID = product_ID,
          functions = functions,
          amountFunctionCalls = amountFunctionCalls,
          language_ID = language_ID
        }, out response);
        return response;
      }
      catch
      {
        // stop processing;
      }
      return null;
    }

    /// <summary>
    /// reseller_id and product_id are copied into the request unchanged.
    /// </summary>
    public static StringResponse GetOemData(string guid, int reseller_id, int product_id)
    {
      try
      {
        StringResponse response;
        StaticService.GetOemDataRequest(new GetOemDataRequest
        {
          guid = guid,
          reseller_id = (reseller_id),
          product_id = product_id
        }, out response);
        return response;
      }
      catch 
      {
        // stop processing;
      }
      return null;
    }
  }
}
