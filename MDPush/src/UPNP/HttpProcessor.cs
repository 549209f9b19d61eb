/*
 * Serves one accepted TCP connection. process parses the request line and the headers into the
 * public fields, then passes itself to HttpServer's POST or GET handler, which writes the reply
 * through outputStream. Any failure is printed to the console, and the socket is closed whatever
 * happens, so one process call uses up the connection.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;

namespace MDPush.UPNP
{
    /// <summary>
    /// Handles one connection of HttpServer: reads the request line and the headers (names lower-cased), hands
    /// the request to the server, then flushes and closes the connection.
    /// </summary>
    internal class HttpProcessor
    {
        private TcpClient socket;
        private HttpServer srv;
        private StreamReader inputStream;

        public string http_method;
        public string http_url;
        public string http_protocol_versionstring;
        public Hashtable httpHeaders = new Hashtable();

        /// <summary>Writes straight to the connection (AutoFlush); lines end with CRLF.</summary>
        public StreamWriter outputStream;

        public HttpProcessor(TcpClient s, HttpServer srv)
        {
            this.socket = s;
            this.srv = srv;
        }

        public void process()
        {
            try
            {
                NetworkStream stream = socket.GetStream();
                inputStream = new StreamReader(stream);
                outputStream = new StreamWriter(stream);
                outputStream.AutoFlush = true;
                outputStream.NewLine = "\r\n";

                // A closed connection gives an empty line, which splits into one token and is
                // rejected; "GET /a HTTP/1.1" gives the three tokens needed.
                string[] tokens = (inputStream.ReadLine() ?? string.Empty).Split(' ');
                if (tokens.Length != 3)
                {
                    throw new InvalidDataException("invalid http request line");
                }
                http_method = tokens[0].ToUpperInvariant();
                http_url = tokens[1];
                http_protocol_versionstring = tokens[2];

                string line;
                while (!string.IsNullOrEmpty(line = inputStream.ReadLine()))
                {
                    int separator = line.IndexOf(':');
                    // Lines with no colon, or with the colon first, are skipped, and a repeated
                    // header keeps its last value.
                    if (separator > 0)
                    {
                        httpHeaders[line.Substring(0, separator).Trim().ToLowerInvariant()] = line.Substring(separator + 1).Trim();
                    }
                }

                if (http_method == "POST")
                {
                    // The same reader is passed on because its buffer may already hold body bytes
                    // read past the blank line.
                    srv.handlePOSTRequest(this, inputStream);
                }
                else
                {
                    srv.handleGETRequest(this);
                }

                outputStream.Flush();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                socket.Close();
            }
        }
    }
}
