/*
 * Builds a fresh client for each call, with the address and timeout from the settings, makes one
 * request and disposes the client when the call returns or throws. Support calls go to BaseUrl
 * plus SupportUrl, user and customer calls to BaseUrl plus MediaInfoUrl. Results come back as out
 * parameters, and GetSignedLicenceRequest also returns the licence text. No client or answer is
 * kept between calls.
 */
using System;
using TORBENIX.Basics;
using TORBENIX.Services.MediaInfo;
using TORBENIX.Services.Support;
using ResponseInfo = TORBENIX.Services.Support.ResponseInfo;

namespace TORBENIX.Services
{
  /// <summary>
  /// Carries every call to the vendor's web services. The addresses come from the settings (BaseUrl joined with
  /// SupportUrl or MediaInfoUrl). Errors of the transport are thrown to the caller.
  /// </summary>
  public static class StaticService
  {
    /// <summary>
    /// The settings object is created once, on first use of this class; every address and timeout
    /// below is read from this same Services object.
    /// </summary>
    static readonly SettingsPreferences.ServiceUrls urls = new SettingsPreferences().Services;

    public static string GetSupportUrl()
    {
      // Plain concatenation with no separator: BaseUrl "a/" and SupportUrl "b" give "a/b", so the
      // slash has to be in one of the two settings.
      return urls.BaseUrl + urls.SupportUrl;
    }

    public static string GetMediaUrl()
    {
      return urls.BaseUrl + urls.MediaInfoUrl;
    }

    static SupportService SupportClient()
    {
      // Timeout is passed on from the settings unchanged; a new client per call means no client
      // state is shared between callers.
      return new SupportService { Url = GetSupportUrl(), Timeout = urls.InternetTimeout };
    }

    static MediaInfoService MediaInfoClient()
    {
      return new MediaInfoService { Url = GetMediaUrl(), Timeout = urls.InternetTimeout };
    }

    /// <summary>
    /// Returns the licence text and hands the error part of the answer out separately in response.
    /// </summary>
    public static string GetSignedLicenceRequest(GetSignedLicenceRequest request, out ResponseInfo response)
    {
      using (SupportService service = SupportClient())
      {
        return service.GetSignedLicence(request, out response);
      }
    }

    public static void GetLicenceRequest(GetLicenceRequest request, out LicenceResponse[] response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetLicence(request);
      }
    }

    public static void GetOfflineLicenceKeyRequest(GetOfflineLicenceKeyRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetOfflineLicenceKey(request);
      }
    }

    public static void SelectLicenceRequest(SelectLicenceRequest request, out ResponseInfo response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.SelectLicence(request);
      }
    }

    /// <summary>
    /// The customer is named by email here, not by customer_ID and password as in the licence
    /// calls.
    /// </summary>
    public static void RequestCustomerPasswordRequest(RequestCustomerPasswordRequest request, out ResponseInfo response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.RequestCustomerPassword(request);
      }
    }

    public static void GetDeviceListRequest(GetDeviceListRequest request, out QueryResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetDeviceList(request);
      }
    }

    public static void GetParametersRequest(GetParametersRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetParameters(request);
      }
    }

    public static void GetOemInfoRequest(GetOemInfoRequest request, out QueryResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetOemInfo(request);
      }
    }

    public static void GetAllResellersRequest(GetAllResellersRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetAllResellers(request);
      }
    }

    public static void GetSupportVideoRequest(GetSupportVideoRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetSupportVideo(request);
      }
    }

    public static void GetUpdateInfoRequest(GetUpdateInfoRequest request, out QueryResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetUpdateInfo(request);
      }
    }

    public static void SendReportRequest(SendReportRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.SendReport(request);
      }
    }

    public static void SendUserDevicesRequest(SendUserDevicesRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.SendUserDevices(request);
      }
    }

    public static void SendStatsRequest(SendStatsRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.SendStats(request);
      }
    }

    public static void GetOemDataRequest(GetOemDataRequest request, out StringResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetOemData(request);
      }
    }

    /// <summary>
    /// The only call with no request object; its answer has the same QueryResponse shape as the
    /// device list.
    /// </summary>
    public static void GetStatusRequest(out QueryResponse response)
    {
      using (SupportService service = SupportClient())
      {
        response = service.GetStatus();
      }
    }

    /// <summary>
    /// Uses the media info address, not the support one.
    /// </summary>
    public static void GetUserResponseRequest(GetUserResponseRequest request, out Response response)
    {
      using (MediaInfoService service = MediaInfoClient())
      {
        response = service.GetUserResponse(request);
      }
    }

    /// <summary>
    /// Returns the single UserResponse the service gives, with its own ResponseInfo inside.
    /// </summary>
    public static void RequestCustomerRequest(RequestCustomerRequest request, out UserResponse response)
    {
      using (MediaInfoService service = MediaInfoClient())
      {
        response = service.RequestCustomer(request);
      }
    }
  }
}
