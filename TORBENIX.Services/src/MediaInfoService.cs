/*
 * Media info web service client whose requests come unchanged from the base GetWebRequest.
 */
using System;
using TORBENIX.Services.MediaInfo;
using System.Net;
using TORBENIX.Basics;

namespace TORBENIX.Services
{
  public class MediaInfoService : MediaInfoV05Service
  {
    protected override WebRequest GetWebRequest(Uri uri)
    {
      WebRequest request = base.GetWebRequest(uri);
      return request;
    }
  }
}
