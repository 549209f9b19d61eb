/*
 * Serves pooled files over HTTP. A request path is taken as an MD5 key and resolved through the
 * FilePool. The file is then streamed back with an audio/mpeg content type, either whole or as one
 * byte range. StartServer builds the server on the fixed port and starts listening; the handlers
 * run on HttpProcessor threads. POST requests are accepted and ignored.
 */
using System;
using System.Linq;
using System.IO;

namespace MDPush.UPNP
{
    internal class UPnPFileServer : HttpServer
    {
        /// <summary>
        /// UPnPRootDevice starts its UPnP device two ports above this one.
        /// </summary>
        public const int PORT = 21113;

        /// <summary>
        /// 文件映射池
        /// </summary>
        public UPnPFilePool FilePool
        {
            get;
            private set;
        }

        public UPnPFileServer()
            : this(PORT)
        {
        }

        public UPnPFileServer(int port)
            : base(port)
        {
            this.FilePool = new UPnPFilePool();
        }

        public static UPnPFileServer StartServer()
        {
            var server = new UPnPFileServer();
            server.Start();

            return server;
        }

        public override void handleGETRequest(HttpProcessor p)
        {
            // Leading slashes are stripped, so /abc and //abc both look up key abc.
            string filename = p.http_url.TrimStart(new char[] { '/' });
            var path = this.FilePool.GetFile(filename);

            // For an unknown key or a missing file, nothing is written from here.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                try
                {
                    long length;
                    long start, end;
                    // A Range header that fails to parse falls back to a full 200 response rather
                    // than an error.
                    if (p.httpHeaders.ContainsKey("range") && TryParseRange(p.httpHeaders["range"].ToString(), fileStream.Length, out start, out end))
                    {
                        // The range is inclusive: bytes=100-199 gives start 100, end 199 and
                        // length 100.
                        length = end - start + 1;

                        fileStream.Position = start;

                        p.outputStream.WriteLine("HTTP/1.0 206 Partial Content");
                        p.outputStream.WriteLine("Content-Range:" + string.Format("bytes {0}-{1}/{2}", start, end, fileStream.Length));
                    }
                    else
                    {
                        length = fileStream.Length;
                        p.outputStream.WriteLine("HTTP/1.0 200 OK");
                    }

                    p.outputStream.WriteLine("Content-Length:" + length.ToString());
                    p.outputStream.WriteLine("Content-Type:audio/mpeg");
                    p.outputStream.WriteLine("Accept-Ranges:bytes");
                    // An empty line ends the headers.
                    p.outputStream.WriteLine();
     
                    // Headers are written for any method that reaches this point, the body only
                    // for GET.
                    if (p.http_method == "GET")
                    {
                        int readCount;
                        var buffers = new byte[4096];
                        while ((readCount = fileStream.Read(buffers, 0, buffers.Length)) > 0)
                        {
                            // Caps the last chunk to the bytes still owed. With 100 left after a
                            // 4096-byte read, 100 bytes are written and the loop stops.
                            readCount = (int)Math.Min(readCount, length);
                            p.outputStream.BaseStream.Write(buffers, 0, readCount);

                            length -= readCount;
                            if (length <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    if (fileStream!=null)
                    {
                        fileStream.Dispose();
                    }
                }
            }
        }

        public override void handlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
        }

        /// <summary>
        /// Reads only the first range in the header. For a 1000-byte file: bytes=200- gives 200 to
        /// 999, and bytes=200-5000 keeps end at 999. For bytes=-100 the start part is empty, fails
        /// to parse and returns false.
        /// </summary>
        private static bool TryParseRange(string header, long fileLength, out long start, out long end)
        {
            end = fileLength - 1;
            var splits = header.Split('=').Last().Split('-').Select(a => a.Trim()).ToArray();
            if (!long.TryParse(splits[0], out start))
            {
                return false;
            }
            if (start < 0)
            {
                start = fileLength + start;
            }
            long requestedEnd;
            if (splits.Length >= 2 && long.TryParse(splits[1], out requestedEnd) && requestedEnd < end)
            {
                end = requestedEnd;
            }

            // A start beyond the last byte, such as 1500 for a 1000-byte file, returns false.
            return start >= 0 && start <= end;
        }
    }
}
