/*
 * Finds whether a file named by MD5 exists on the server and where it can be fetched. It posts an
 * encrypted JSON FILEINFO request to the contract server and decrypts and parses the reply into an
 * existence flag and object URL. An absolute URI is taken as an existing file at that address
 * without any request.
 */
using System;
using System.Text;
using System.Net;
using Newtonsoft.Json.Linq;
using MDPush.Extension;
using MDPush.Utility;

namespace MDPush
{
    internal class MDFileInfo
    {
        public string MD5 { get; private set; }
        public bool IsExists { get; private set; }
        public string Uri { get; private set; }

        public static MDFileInfo GetFileInfo(string md5, string verb = "")
        {
            // A file from a LAN peer is named by its address on the peer's file server (UPnPPushAdapter.PushFileAsync).
            if (System.Uri.IsWellFormedUriString(md5, UriKind.Absolute))
            {
                return new MDFileInfo { MD5 = md5, IsExists = true, Uri = md5 };
            }

            // The request body is {"method":"FILEINFO","arg":{"md5":…,"verb":…}}, encrypted as one
            // string before posting.
            var reqObj = new JObject();
            reqObj.Add("method", "FILEINFO");
            var argObj = new JObject();
            argObj.Add("md5", md5);
            argObj.Add("verb", verb);
            reqObj.Add("arg", argObj);

            try
            {
                var wc = new WebClient();
                wc.Encoding = Encoding.UTF8;

                var reqStr = CryptogramHelper.DES3Encrypt(reqObj.ToString());
                var rspStr = wc.UploadString(MDContract.ServerUri, reqStr);
                var jsonStr = CryptogramHelper.DES3Decrypt(rspStr);
                var rspObj = JObject.Parse(jsonStr);

                return new MDFileInfo
                {
                    MD5 = md5,
                    IsExists = rspObj.GetBooleanValue("isExists"),
                    Uri = rspObj.GetStringValue("objectUrl"),
                };
            }
            catch
            {
            }

            // Null means the request, decryption or parsing threw; a reply saying the file is
            // missing still returns an object with IsExists false.
            return null;
        }
    }
}
