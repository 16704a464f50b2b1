// Stand-in for the licence registration server (IBGSRegistrationService), which can't be had here.
// It answers the contract's SOAP 1.1 calls over HTTP on 127.0.0.1 and always refuses: registerNew
// answers "REFUSED", never the value that License.register accepts; setExpirationDate is received,
// logged and changes nothing. Other operations get a SOAP fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace RegistrationServiceStandIn
{
    public class RegistrationServer
    {
        private const string SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string TEMPURI = "http://tempuri.org/";
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> received = new List<string>();

        /// <summary>
        /// Starts answering on the prefix, e.g. "http://127.0.0.1:54942/".
        /// </summary>
        public RegistrationServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// One line per call received: the operation and its arguments, e.g.
        /// "setExpirationDate(KEY, SW, 2026-01-31)".
        /// </summary>
        public string[] Received
        {
            get { lock (received) return received.ToArray(); }
        }

        public event Action<string> CallReceived;

        public void Stop()
        {
            listener.Close();
        }

        private void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private void answer(HttpListenerContext context)
        {
            XElement call;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                call = XDocument.Parse(reader.ReadToEnd()).Descendants(XName.Get("Body", SOAP)).Elements().First();
            string operation = call.Name.LocalName;
            string line = operation + "(" + string.Join(", ", call.Elements().Select(x => x.Value)) + ")";
            lock (received)
                received.Add(line);
            if (CallReceived != null)
                CallReceived(line);

            XElement body;
            int status = 200;
            if (operation == "registerNew")
                body = new XElement(XName.Get("registerNewResponse", TEMPURI), new XElement(XName.Get("registerNewResult", TEMPURI), "REFUSED"));
            else if (operation == "setExpirationDate")
                body = new XElement(XName.Get("setExpirationDateResponse", TEMPURI));
            else
            {
                status = 500;
                body = new XElement(XName.Get("Fault", SOAP), new XElement("faultcode", "s:Client"), new XElement("faultstring", "Not offered: " + operation));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new XElement(XName.Get("Envelope", SOAP), new XAttribute(XNamespace.Xmlns + "s", SOAP),
                new XElement(XName.Get("Body", SOAP), body)).ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    internal static class Program
    {
        /// <summary>
        /// Usage: RegistrationServiceStandIn.exe [port]; serves until the process is ended.
        /// </summary>
        private static void Main(string[] args)
        {
            string prefix = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "54942") + "/";
            RegistrationServer server = new RegistrationServer(prefix);
            server.CallReceived += line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line);
            Console.WriteLine("Registration service stand-in on " + prefix + " (refuses every registration)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
