// Stand-in for the phone app that sends pictures to the Mobile tab's session. The phone is a device
// and its app is not part of this product: this sends the picture files named on its command line
// to the session on this machine (loopback only, the port of the setting MobileSessionPort), each
// as its length and its bytes.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace PhoneApp
{
    internal static class Program
    {
        private static void Main(string[] files)
        {
            int port = int.Parse(ConfigurationManager.AppSettings["MobileSessionPort"]);
            using (TcpClient phone = new TcpClient())
            {
                phone.Connect(IPAddress.Loopback, port);
                using (BinaryWriter writer = new BinaryWriter(phone.GetStream()))
                {
                    foreach (string file in files)
                    {
                        byte[] picture = File.ReadAllBytes(file);
                        writer.Write(picture.Length);
                        writer.Write(picture);
                        Console.WriteLine("sent " + file);
                    }
                }
            }
        }
    }
}
