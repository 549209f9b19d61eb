/*
 * Turns a WebException into an MDException and never returns normally. A JSON body with a numeric
 * error and a message becomes that code and text. A body that fails to parse as JSON becomes a
 * fixed code with the raw text. JSON lacking those fields or with a non-numeric error, and a null
 * exception, fall through to a fixed code and a fixed message.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;

namespace MDPush.Utility
{
    internal class ExceptionHelper
    {
        public static void ThrowWebException(WebException e)
        {
            if (e != null)
            {
                var content = ReadAllText(e);
                try
                {
                    var jObj = JObject.Parse(content);
                    if (jObj != null && jObj["error"] !=null && jObj["message"] !=null)
                    {
                        var code = 0;
                        if (int.TryParse(jObj["error"].ToString(),out code))
                        {
                            // Quotation marks are stripped from the message text.
                            content = jObj["message"].ToString().Replace("\"", "");
                            throw new MDException(code,content);
                        }
                    }
                }
                catch (MDException)
                {
                    // Rethrows the MDException built above so the catch-all below does not replace
                    // it.
                    throw;
                }
                catch
                {
                    throw new MDException(5619, content);
                }

            }

            throw new MDException(5618, "未知错误");
        }

        /// <summary>
        /// Returns the response body when there is a response, otherwise the exception message, and
        /// an empty string for null. The using blocks dispose the response stream and its reader.
        /// </summary>
        public static string ReadAllText(WebException exception)
        {
            if (exception != null)
            {
                if (exception.Response != null)
                {
                    using (var stream = exception.Response.GetResponseStream())
                    {
                        using (var streamReader = new StreamReader(stream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    return exception.Message;
                }
            }

            return String.Empty;
        }
    }
}
