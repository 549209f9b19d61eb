/*
 * Support web service client whose requests come unchanged from the base GetWebRequest.
 */
using System;
using System.Net;
using TORBENIX.Services.Support;
using TORBENIX.Basics;

namespace TORBENIX.Services
{
  public class SupportService : SupportV05Service {
    protected override WebRequest GetWebRequest(Uri uri) {
      WebRequest webRequest = base.GetWebRequest(uri);
      return webRequest;
    }
  }
}
