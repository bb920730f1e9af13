// Stand-in for the licence activation servers that the licence runtime (Licensing2.DataClient)
// talks to: the WCF service on net.tcp (ICipherService) and the SOAP Activate service. It always
// refuses: the WCF service answers every request with a refusal (a leading byte of 1), the SOAP
// service returns an empty result. It listens only on the addresses its settings name.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace ActivationService
{
    public class RefusingService : ICipherService
    {
        public byte[] TransformBytes(byte[] data)
        {
            return new byte[] { 1 };
        }
    }

    public sealed class ActivationServer : IDisposable
    {
        private readonly ServiceHost host;
        private readonly HttpListener listener;

        public ActivationServer(string netTcpUrl, string soapUrl)
        {
            host = new ServiceHost(typeof(RefusingService), new Uri(netTcpUrl));
            host.AddServiceEndpoint(typeof(ICipherService), new NetTcpBinding(), "");
            host.Open();
            listener = new HttpListener();
            listener.Prefixes.Add(soapUrl);
            listener.Start();
            new Thread(AnswerSoap) { IsBackground = true }.Start();
        }

        /// <summary>Answers every SOAP call with an empty Activate result.</summary>
        private void AnswerSoap()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] reply = Encoding.UTF8.GetBytes(
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    "<ActivateResponse xmlns=\"http://tempuri.org/\"><ActivateResult /></ActivateResponse>" +
                    "</soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            host.Close();
            listener.Close();
        }

        public static void Main()
        {
            string netTcpUrl = ConfigurationManager.AppSettings["ActivationServiceUrl"];
            string soapUrl = ConfigurationManager.AppSettings["ActivationSoapUrl"];
            using (new ActivationServer(netTcpUrl, soapUrl))
            {
                Console.WriteLine("Refusing activations at " + netTcpUrl + " and " + soapUrl + "; Enter stops.");
                Console.ReadLine();
            }
        }
    }
}
