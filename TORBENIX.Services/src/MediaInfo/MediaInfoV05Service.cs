/*
 * Sends the user and customer calls over SOAP and returns the deserialized answer; each public
 * method passes its request to Invoke under its own name and casts the first result.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace TORBENIX.Services.MediaInfo
{
  /// <summary>
  /// Client of the vendor's media info (user and demo) web service (SOAP 1.1, document/literal). Its address is
  /// set by StaticService.
  /// </summary>
  [DesignerCategory("code")]
  [WebServiceBinding(Name = "MediaInfoV05Binding", Namespace = MediaInfoV05Service.Namespace)]
  public class MediaInfoV05Service : SoapHttpClientProtocol
  {
    public const string Namespace = "urn:TORBENIX:mediainfo:v05";

    /// <summary>
    /// Invoke finds the method by the name given, so that string and the method name must match;
    /// with wrapped style the parameter name request becomes the element name in the body.
    /// </summary>
    [SoapDocumentMethod(Namespace + "#GetUserResponse", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public Response GetUserResponse(GetUserResponseRequest request)
    {
      object[] results = Invoke("GetUserResponse", new object[] { request });
      return (Response)results[0];
    }

    [SoapDocumentMethod(Namespace + "#RequestCustomer", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public UserResponse RequestCustomer(RequestCustomerRequest request)
    {
      object[] results = Invoke("RequestCustomer", new object[] { request });
      return (UserResponse)results[0];
    }
  }
}
