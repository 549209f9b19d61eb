using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TORBENIX.Services.MediaInfo
{
  /// <summary>Units of a validity extension.</summary>
  public static class ExtendedValidity
  {
    public const int Day = 1;
  }

  /// <summary>Result of a call: code and text; responseMsg is empty when the call succeeded.</summary>
  public class ResponseInfo
  {
    public int responseCode;
    public string responseMsg;
  }

  /// <summary>A user of this PC and the customer and validity the service holds for it.</summary>
  public class UserResponse
  {
    public string pc_ID;
    public int user_ID;
    public int customer_ID;
    public string password;
    public DateTime validityDate;
    public ResponseInfo ResponseInfo;
  }

  public class Response
  {
    [XmlArrayItem(typeof(UserResponse))]
    public List<object> Items;
    public ResponseInfo ResponseInfo;
  }

  public class GetUserResponseRequest
  {
    public string guid;
    public int product_ID;
    public UserResponse UserResponse;
  }

  public class RequestCustomerRequest
  {
    public string guid;
    public int product_ID;
    public UserResponse UserResponse;
  }
}
