using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ScanEditor;

namespace m
{
    /// <summary>
    /// The phone session of the Mobile tab: the phone app connects on this machine (the port of
    /// the setting MobileSessionPort) and sends pictures, each as its length and its bytes. Each
    /// picture is kept in the temporary folder and handed on through ebt.
    /// </summary>
    internal class SessionManager
    {
        private static readonly SessionManager instance = new SessionManager();

        internal event EventHandler<ImageEventArgs> ebt;

        private TcpListener listener;

        internal static SessionManager beb()
        {
            return instance;
        }

        /// <summary>Starts the session; a port that cannot be opened gives a ScanException.</summary>
        internal void bec()
        {
            if (listener != null)
            {
                return;
            }
            int port;
            int.TryParse(ConfigurationManager.AppSettings["MobileSessionPort"], out port);
            try
            {
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
            }
            catch (SocketException exception)
            {
                listener = null;
                throw new ScanException(exception.Message);
            }
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start(listener);
        }

        /// <summary>Ends the session.</summary>
        internal void bed()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
        }

        private void Listen(object state)
        {
            TcpListener session = (TcpListener)state;
            try
            {
                while (true)
                {
                    using (Socket socket = session.AcceptSocket())
                    using (BinaryReader reader = new BinaryReader(new NetworkStream(socket)))
                    {
                        while (Sockets2.SocketHelper.IsSocketReadable(socket))
                        {
                            Receive(reader.ReadBytes(reader.ReadInt32()));
                        }
                    }
                }
            }
            catch (SocketException)
            {
                // The session was ended.
            }
            catch (ObjectDisposedException)
            {
            }
            catch (EndOfStreamException)
            {
            }
        }

        private void Receive(byte[] picture)
        {
            string file = Path.Combine(SimpleChat.NET.Utils.Utils.GetTemporaryDirectoryForImg(), Guid.NewGuid() + ".img");
            File.WriteAllBytes(file, picture);
            if (ebt != null)
            {
                ebt(this, new ImageEventArgs(new Bitmap(file)));
            }
        }
    }
}
