namespace TORBENIX.Services
{
  /// <summary>
  /// Availability of the web services: whether the user may enter data, whether the services are off, and the
  /// status answer of the service (Items[0]: vendor system, Items[1]: this application).
  /// </summary>
  public class WebServiceStatus
  {
    public bool AllowUserInput;
    public bool DisableService;
    public Support.QueryResponse Response;
  }
}
