/*
 * Sends a prepared SOAP envelope to a circuit's endpoint and returns the raw response.
 * CallWebService builds a POST request carrying the circuit's login and password, writes the XML
 * into the request body, and then waits for the answer.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;

namespace VetisApiGetter
{
    class RequestSender
    {
        public static WebResponse CallWebService(XmlDocument xmlrequest, Circuit circuit)
        {
            string url = circuit.endpointUrl;
            NetworkCredential credentials = new NetworkCredential();
            credentials.UserName = circuit.login;
            credentials.Password = circuit.password;
            // Every request carries the same SOAPAction header, whatever operation the envelope
            // holds.
            string actionName = "GetResponse";
            HttpWebRequest request = CreateWebRequest(url, actionName, credentials);
            // The body has to be written before BeginGetResponse starts the exchange.
            InsertSoapEnvelopeIntoWebRequest(xmlrequest, request);
            IAsyncResult asyncResult = request.BeginGetResponse(null, null);
            // Waiting on the handle makes this call synchronous. A response that does not come
            // within the request's Timeout aborts the request. EndGetResponse rethrows HTTP and
            // network errors, and the abort, to the caller.
            if (!asyncResult.AsyncWaitHandle.WaitOne(request.Timeout)) request.Abort();
            return request.EndGetResponse(asyncResult);
        }
        private static HttpWebRequest CreateWebRequest(string url, string action, NetworkCredential credentials)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Headers.Add("SOAPAction", action);
            // Declares the body as UTF-8 XML, the content type SOAP 1.1 uses.
            webRequest.ContentType = "text/xml;charset=\"utf-8\"";
            webRequest.Accept = "text/xml";
            webRequest.Method = "POST";
            webRequest.Credentials = credentials;
            return webRequest;
        }
        private static void InsertSoapEnvelopeIntoWebRequest(XmlDocument soapEnvelopeXml, HttpWebRequest webRequest)
        {
            // Disposing the stream completes the body before the response is requested.
            using (Stream stream = webRequest.GetRequestStream())
            {
                soapEnvelopeXml.Save(stream);
            }
        }
    }
}
