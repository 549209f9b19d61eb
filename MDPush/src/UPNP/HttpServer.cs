/*
 * Accepts TCP connections on a fixed port and hands each one to an HttpProcessor on its own
 * background thread; the processor calls back into the subclass's GET or POST handler. Start opens
 * the listener before launching the accept-loop thread. Stop closes the listener, which makes the
 * blocked accept throw, so the loop logs the message and exits; the thread is then aborted.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
 
namespace MDPush.UPNP
{
    internal abstract class HttpServer
    {
        protected int port;
        private TcpListener listener;
        private bool is_active = true;
        private Thread threadHttpListen;

        public HttpServer(int port)
        {
            this.port = port;
            this.listener = new TcpListener(IPAddress.Any,port);
        }

        public void listen()
        {
            while (is_active)
            {
                try
                {
                    var client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    // A zero send buffer together with NoDelay pushes each write out without
                    // waiting to coalesce.
                    client.SendBufferSize = 0;
                    var processor = new HttpProcessor(client, this);

                    var processorThread = new Thread(new ThreadStart(processor.process));
                    processorThread.IsBackground = true;
                    processorThread.Start();
                    Thread.Sleep(1);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    // Any accept failure, including the one Stop causes, ends the loop.
                    break;
                }
            }
        }

        public void Start()
        {
            listener.Start();
            threadHttpListen = new Thread(new ThreadStart(listen));
            threadHttpListen.IsBackground = true; 
            threadHttpListen.Start();
        }

        public void Stop()
        {
            listener.Stop();

            if (threadHttpListen != null)
            {
                threadHttpListen.Abort();
            }
        }

        public abstract void handleGETRequest(HttpProcessor p);
        public abstract void handlePOSTRequest(HttpProcessor p, StreamReader inputData);
    }
}
