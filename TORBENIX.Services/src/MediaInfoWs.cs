/*
 * Static helpers that send user and customer requests through StaticService and return the first
 * UserResponse, or null on any failure or empty reply. GetUserResponse also rejects expired
 * responses. On its first exception in the process it shows a service-unavailable message, while
 * RequestDemo, CheckCustomerLogon and RequestCustomer swallow exceptions without a message.
 */
using System;
using System.Text;
using TORBENIX.Services.MediaInfo;
using System.Windows;
using TORBENIX.Basics;

namespace TORBENIX.Services
{
  public class MediaInfoWs
  {
    MediaInfoService service;
    bool serviceFailed;
    /// <summary>
    /// Set by the first exception in GetUserResponse and never cleared in this class, so later
    /// failures return null without a message box.
    /// </summary>
    static Exception lastException = null;

    public MediaInfoWs()
    {
      service = new MediaInfoService();
    }

    public static UserResponse RequestDemo(string guid, int product_ID, int extend, string pc_ID)
    {
      try
      {
        // Passes a user_ID of -1, and the result goes through the same validity check as any other
        // user response.
        return MediaInfoWs.GetUserResponse(guid, product_ID, pc_ID, -1);
      }
      catch (Exception e)
      {
        // stop processing;
      }

      return null;
    }

    public static UserResponse GetUserResponse(string guid, int product_ID, string pc_ID, int user_ID)
    {
      try
      {
        Response response;
        StaticService.GetUserResponseRequest(new GetUserResponseRequest
        {
          guid = guid,
          product_ID = product_ID,
          UserResponse = new UserResponse { pc_ID = pc_ID, user_ID = user_ID }
        }, out response);
        if (response != null && response.Items != null && response.Items.Count > 0)
        {
          // The first item is cast to UserResponse; an item of another type throws and takes the
          // catch path.
          UserResponse userResponse = (UserResponse)response.Items[0];
          
          // The response is rejected when its validityDate has passed or is earlier than
          // ApplicationDef.TORBENIXTools_Version.
          if (DateTime.Now > userResponse.validityDate || userResponse.validityDate < ApplicationDef.TORBENIXTools_Version)
          {
            return null;
          }
          return userResponse;
        }
        else
        {
          return null;
        }
      }
      catch (Exception ex)
      {
        if (lastException != null)
          return null;

        lastException = ex;
        Messages.MessageBox(Messages.GetString(StringId.StatusServiceUnavailable));
        return null;
      }
    }

    public static UserResponse CheckCustomerLogon(string guid, int product_ID, string pc_ID, int user_ID, int customer_ID, string password)
    {
      try
      {
        // the service answers the user only for a customer logon it accepts
        Response response;
        StaticService.GetUserResponseRequest(new GetUserResponseRequest
        {
          guid = guid,
          product_ID = product_ID,
          UserResponse = new UserResponse { pc_ID = pc_ID, user_ID = user_ID, customer_ID = customer_ID, password = password }
        }, out response);
        if (response != null && response.Items != null && response.Items.Count > 0)
        {
          // Unlike GetUserResponse, no validity date check is made here.
          return (UserResponse)response.Items[0];
        }
      }
      catch (Exception e)
      {
        // stop processing;
      }
      return null;
    }

    public static UserResponse RequestCustomer(string guid, int product_ID, string pc_ID, int user_ID, int customer_ID, string password)
    {
      try
      {
        UserResponse response;
        StaticService.RequestCustomerRequest(new RequestCustomerRequest
        {
          guid = guid,
          product_ID = product_ID,
          UserResponse = new UserResponse { pc_ID = pc_ID, user_ID = user_ID, customer_ID = customer_ID, password = password }
        }, out response);
        // Whatever the service put in the out value is returned as it is, null included.
        return response;
      }
      catch (Exception e)
      {
        // stop processing;
      }

      return null;
    }


  }
}
