/*
 * A client for TheMovieDb, with search types tv and movie and a set of request governor fields. It
 * returns lists of ids for a title, and RecordingMetadata for a movie id or for a series id with
 * season and episode. Three private static classes each keep a list of entries and a lastUpdate
 * time. The first holds id lists by search type and title, the second holds response content by
 * movie id, and the third holds series response content by series id. HtmlEncode and
 * StringToArrayOfUtf32Chars are helper methods on strings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using TORBENIX.Basics;
using TORBENIX.Projects;

namespace TORBENIX.Basics
{
  public class TheMovieDb
  {
    const string API_KEY = "YOUR_TMDB_API_KEY";
    const string API_PATH = "http://api.themoviedb.org/3";

    public enum SearchType { tv, movie };

    // request governor
    int requestCounter;
    int requestMax;
    TimeSpan requestMaxTimespan;
    DateTime requestDateTimeFirst;

    /// <summary>
    /// The overloads add a timeout in milliseconds and a flag for retrying after a
    /// too-many-requests error.
    /// </summary>
    WebResponse DoRequest(string requestUrl)
    {
      throw new ApplicationException();
    }

    WebResponse DoRequest(string requestUrl, int timeoutMilli)
    {
      throw new ApplicationException();
    }

    WebResponse DoRequest(string requestUrl, int timeoutMilli, bool isRetryOnTooManyRequestEx)
    {
      throw new ApplicationException();
    }


    /// <summary>
    /// One stored result: the search type and title together with the ids found for them.
    /// </summary>
    private class GetIdsOptimizerObj
    {
      public SearchType type;
      public string title;
      public List<string> moviesIdList;

      public GetIdsOptimizerObj()
      {
        throw new ApplicationException();
      }
    }

    private static class GetIdsOptimizerList
    {
      private static List<GetIdsOptimizerObj> getIdsOptimizerList;
      private static DateTime lastUpdate;

      public static List<string> GetIds(SearchType type, string title)
      {
        throw new ApplicationException();
      }

      public static void Append(SearchType type, string title, List<string> moviesIdList)
      {
        throw new ApplicationException();
      }

      static GetIdsOptimizerList()
      {
        throw new ApplicationException();
      }
    }

    public List<string> GetIds(SearchType type, string title)
    {
      throw new ApplicationException();
    }


    /// <summary>
    /// One stored response: the movie id and the response content for it.
    /// </summary>
    private class GetResponseOptimizerObj
    {
      public string movieId;
      public string responseContent;

      public GetResponseOptimizerObj()
      {
        throw new ApplicationException();
      }
    }

    private static class GetResponseOptimizerList
    {
      private static List<GetResponseOptimizerObj> getDboMetaOptimizerList;
      private static DateTime lastUpdate;

      public static string GetResponse(string movieId)
      {
        throw new ApplicationException();
      }

      public static void Append(string movieId, string responseContent)
      {
        throw new ApplicationException();
      }

      static GetResponseOptimizerList()
      {
        throw new ApplicationException();
      }
    }

    public RecordingMetadata GetDboMeta(string movieId)
    {
      throw new ApplicationException();
    }


    /// <summary>
    /// One stored series response: the series id and its response content.
    /// </summary>
    private class GetResponseSeriesOptimizerObj
    {
      public string seriesId;
      public string responseSeriesContent;

      public GetResponseSeriesOptimizerObj()
      {
        throw new ApplicationException();
      }
    }

    private static class GetResponseSeriesOptimizerList
    {
      private static List<GetResponseSeriesOptimizerObj> getDboMetaSeriesOptimizerList;
      private static DateTime lastUpdate;

      public static string GetResponseSeries(string seriesId)
      {
        throw new ApplicationException();
      }

      public static void Append(string seriesId, string responseSeriesContent)
      {
        throw new ApplicationException();
      }

      static GetResponseSeriesOptimizerList()
      {
        throw new ApplicationException();
      }
    }

    /// <summary>
    /// This overload selects an episode by season and episode strings instead of a movie id.
    /// </summary>
    public RecordingMetadata GetDboMeta(string seriesId, string season, string episode)
    {
      throw new ApplicationException();
    }

    public static string HtmlEncode(string s)
    {
        throw new ApplicationException();
    }

    static uint[] StringToArrayOfUtf32Chars(string s)
    {
        throw new ApplicationException();
    }
  }
}
