/*
 * Makes each support call as a SOAP request: every method passes its request to Invoke under the
 * call's name and casts the answer out of the returned array. Invoke sends the body to Url, throws
 * on transport errors and SOAP faults, and gives the return value first and any out values after
 * it. Only GetSignedLicence has an out value; GetStatus sends no request.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace TORBENIX.Services.Support
{
  /// <summary>
  /// Client of the vendor's support web service (SOAP 1.1, document/literal). Its address is set by StaticService.
  /// </summary>
  [DesignerCategory("code")]
  [WebServiceBinding(Name = "SupportV05Binding", Namespace = SupportV05Service.Namespace)]
  public class SupportV05Service : SoapHttpClientProtocol
  {
    /// <summary>
    /// Const, because attribute arguments must be constants; it is the namespace of the bodies and
    /// the start of every SOAPAction header.
    /// </summary>
    public const string Namespace = "urn:TORBENIX:support:v05";

    /// <summary>
    /// The action sent is Namespace plus "#GetSignedLicence"; with wrapped style the body is a
    /// GetSignedLicence element in Namespace holding the request under the element name request.
    /// </summary>
    [SoapDocumentMethod(Namespace + "#GetSignedLicence", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string GetSignedLicence(GetSignedLicenceRequest request, out ResponseInfo error)
    {
      // Invoke looks the method up by this string among this class's methods, so it must stay
      // equal to the method name.
      object[] results = Invoke("GetSignedLicence", new object[] { request });
      // results[1] is the out value error and results[0] the return value; the order follows the
      // method's return and out parameters.
      error = (ResponseInfo)results[1];
      return (string)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetLicence", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public LicenceResponse[] GetLicence(GetLicenceRequest request)
    {
      object[] results = Invoke("GetLicence", new object[] { request });
      // The cast needs the answer to be deserialized as LicenceResponse[]; another type throws
      // InvalidCastException.
      return (LicenceResponse[])results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetOfflineLicenceKey", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse GetOfflineLicenceKey(GetOfflineLicenceKeyRequest request)
    {
      object[] results = Invoke("GetOfflineLicenceKey", new object[] { request });
      // flagOnlineReg is a bool and is always sent, as true or false.
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#SelectLicence", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public ResponseInfo SelectLicence(SelectLicenceRequest request)
    {
      object[] results = Invoke("SelectLicence", new object[] { request });
      // SelectLicence and RequestCustomerPassword answer with a bare ResponseInfo; its errorCode
      // and errorData are the whole result.
      return (ResponseInfo)results[0];
    }

    [SoapDocumentMethod(Namespace + "#RequestCustomerPassword", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public ResponseInfo RequestCustomerPassword(RequestCustomerPasswordRequest request)
    {
      object[] results = Invoke("RequestCustomerPassword", new object[] { request });
      return (ResponseInfo)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetDeviceList", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public QueryResponse GetDeviceList(GetDeviceListRequest request)
    {
      object[] results = Invoke("GetDeviceList", new object[] { request });
      // The same QueryResponse shape serves GetDeviceList, GetOemInfo, GetUpdateInfo and
      // GetStatus.
      return (QueryResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetParameters", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse GetParameters(GetParametersRequest request)
    {
      object[] results = Invoke("GetParameters", new object[] { request });
      // StringResponse answers put the payload in Value and the outcome in ResponseInfo.
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetOemInfo", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public QueryResponse GetOemInfo(GetOemInfoRequest request)
    {
      object[] results = Invoke("GetOemInfo", new object[] { request });
      return (QueryResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetAllResellers", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse GetAllResellers(GetAllResellersRequest request)
    {
      // The request carries only guid and product_ID.
      object[] results = Invoke("GetAllResellers", new object[] { request });
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetSupportVideo", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse GetSupportVideo(GetSupportVideoRequest request)
    {
      // searchOperator and language go as their member names, such as And or en.
      object[] results = Invoke("GetSupportVideo", new object[] { request });
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetUpdateInfo", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public QueryResponse GetUpdateInfo(GetUpdateInfoRequest request)
    {
      object[] results = Invoke("GetUpdateInfo", new object[] { request });
      return (QueryResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#SendReport", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse SendReport(SendReportRequest request)
    {
      // The answer's Value and ResponseInfo are returned as they are; nothing here checks
      // errorCode.
      object[] results = Invoke("SendReport", new object[] { request });
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#SendUserDevices", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse SendUserDevices(SendUserDevicesRequest request)
    {
      // deviceIdArr is sent as a list of ints under that element name.
      object[] results = Invoke("SendUserDevices", new object[] { request });
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#SendStats", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse SendStats(SendStatsRequest request)
    {
      // functions is a list of strings; amountFunctionCalls and language_ID go as ints.
      object[] results = Invoke("SendStats", new object[] { request });
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetOemData", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public StringResponse GetOemData(GetOemDataRequest request)
    {
      // Sent with the lower-case field names reseller_id and product_id.
      object[] results = Invoke("GetOemData", new object[] { request });
      return (StringResponse)results[0];
    }

    [SoapDocumentMethod(Namespace + "#GetStatus", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public QueryResponse GetStatus()
    {
      // An empty argument array, so the body is only the empty GetStatus wrapper element.
      object[] results = Invoke("GetStatus", new object[] {  });
      return (QueryResponse)results[0];
    }
  }
}
