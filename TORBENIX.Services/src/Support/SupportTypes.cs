/*
 * Declares the request and answer shapes of the support calls; the SOAP client turns them into XML
 * and back, field names and enum member names becoming element names and values. An unset int is
 * sent as 0 and a null string is left out. Answers carry their outcome in a ResponseInfo or a
 * per-item ResponseCode.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TORBENIX.Services.Support
{
  /// <summary>
  /// Member names are the values on the wire, so renaming one changes what the service receives.
  /// </summary>
  public enum ReportFormat
  {
    Text,
    Html
  }

  public enum ReportTo
  {
    TORBENIX_Tool,
    Support
  }

  public enum ReportType
  {
    Question,
    Error
  }

  public enum FunctionType
  {
    UpdateOemData
  }

  public enum DeviceType
  {
    AllowedDevices
  }

  public enum LanguageCode
  {
    en,
    de
  }

  public enum SearchOperatorType
  {
    And,
    Or
  }

  /// <summary>Device category, numbered as DeviceInfoService.Device.eCategory.</summary>
  public enum DeviceCategory
  {
    /// <summary>
    /// Explicit values keep casts from the numeric category stable; 2 has no member here, so a cast
    /// of 2 yields an unnamed value.
    /// </summary>
    PcCard = 0,
    Receiver = 1,
    Cam = 3,
    Player = 4
  }

  public enum DeviceResolution
  {
    SD,
    HD
  }

  /// <summary>Error of a call: code and text; errorData is empty when the call succeeded.</summary>
  public class ResponseInfo
  {
    public int errorCode;
    public string errorData;
  }

  public class QueryResponse
  {
    public List<QueryResponseItem> Items;
  }

  public class QueryResponseItem
  {
    public int ResponseCode;
    /// <summary>
    /// Devices and handlings of one answer item; a device's HandlingId is a string while
    /// HandlingInfo.ID is an int, so matching them needs a conversion.
    /// </summary>
    public List<DeviceInfo> Items;
    public List<HandlingInfo> Handlings;
  }

  /// <summary>One handling of the catalogue (its "str" section): ID, name and the receivers' manufacturer.</summary>
  public class HandlingInfo
  {
    public int ID;
    public string Name;
    public int ManufacturerID;
    public string ManufacturerName;
  }

  /// <summary>One device of the catalogue; the strings are as the device data file holds them.</summary>
  public class DeviceInfo
  {
    public int ID;
    public string Name;
    public DeviceCategory Category;
    public DeviceResolution Resolution;
    public string FileExtension;
    public string InstructionLink;
    public string HandlingId;
    public string Options;
  }

  public class StringResponse
  {
    public string Value;
    public ResponseInfo ResponseInfo;
  }

  public class LicenceResponse
  {
    public string Licence;
    public ResponseInfo ResponseInfo;
  }

  /// <summary>
  /// These add no members; they behave as List&lt;int&gt; and List&lt;string&gt; and give the
  /// request fields a named list type.
  /// </summary>
  public class ArrayOfDeviceIds : List<int>
  {
  }

  public class ArrayOfString : List<string>
  {
  }

  /// <summary>
  /// Licence calls identify the customer by customer_ID and password alongside guid and product_ID;
  /// the signed and offline key requests add the serial number.
  /// </summary>
  public class GetSignedLicenceRequest
  {
    public string guid;
    public int product_ID;
    public int customer_ID;
    public string password;
    public string serialNumber;
  }

  public class GetLicenceRequest
  {
    public string guid;
    public int product_ID;
    public int customer_ID;
    public string password;
  }

  public class GetParametersRequest
  {
    public string guid;
    public int product_ID;
    public int customer_ID;
    public string password;
  }

  public class GetOfflineLicenceKeyRequest
  {
    public string guid;
    public int product_ID;
    public int customer_ID;
    public string password;
    public string serialNumber;
    public bool flagOnlineReg;
  }

  public class SelectLicenceRequest
  {
    public string guid;
    public int product_ID;
    public int customer_ID;
    public string password;
    public string pc_ID;
    public int user_ID;
    public int InvoicePosition_ID;
  }

  public class RequestCustomerPasswordRequest
  {
    public string guid;
    public int product_ID;
    public string email;
  }

  public class GetDeviceListRequest
  {
    public string guid;
    public int product_ID;
    public DeviceType DeviceType;
    public LanguageCode language;
    /// <summary>
    /// KnownVersion is an int and is sent as 0 when not set.
    /// </summary>
    public int KnownVersion;
  }

  public class GetOemInfoRequest
  {
    public string guid;
    public int oem_ID;
    public FunctionType function;
    public int handling_ID;
    public int receiver_ID;
    public int product_ID;
    public int amountFunctionCalls;
  }

  public class GetAllResellersRequest
  {
    public string guid;
    public int product_ID;
  }

  public class GetSupportVideoRequest
  {
    public string guid;
    public LanguageCode language;
    public SearchOperatorType searchOperator;
    public string searchString;
    public int product_ID;
  }

  public class GetUpdateInfoRequest
  {
    public string guid;
    public int product_ID;
    public LanguageCode language;
    public int oem_ID;
  }

  public class SendReportRequest
  {
    public string guid;
    public string subject;
    public string text;
    public ReportFormat format;
    public ReportTo to;
    public int priority;
    public string addressor;
    public ReportType type;
    public string logName;
  }

  public class SendUserDevicesRequest
  {
    public string guid;
    public int user_ID;
    /// <summary>
    /// A null deviceIdArr is left out of the request; an empty one is sent as an empty element.
    /// </summary>
    public ArrayOfDeviceIds deviceIdArr;
  }

  public class SendStatsRequest
  {
    public string guid;
    public int product_ID;
    public ArrayOfString functions;
    public int amountFunctionCalls;
    public int language_ID;
  }

  /// <summary>
  /// Its fields are reseller_id and product_id in lower case, unlike product_ID elsewhere; XML
  /// names are case-sensitive, so they are sent under these exact names.
  /// </summary>
  public class GetOemDataRequest
  {
    public string guid;
    public int reseller_id;
    public int product_id;
  }
}
