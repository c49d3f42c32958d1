using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using QuasarCORE.clases.LockData;

namespace QuasarCORE.classes
{
    /// <summary>
    /// Calls one operation of the lock-data web service (SOAP 1.1, namespace http://tempuri.org/)
    /// at the address in LANDABEX_LICENCE_URL, with parms as its string parameters, and reads the
    /// LockDataEnc rows of the reply into List.
    /// </summary>
    public class SOAPHelper
    {
        public const string URL_SETTING = "LANDABEX_LICENCE_URL";
        private const string SOAP_NAMESPACE = "http://tempuri.org/";
        private static readonly XNamespace soapEnv = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly string metodo;

        public Dictionary<string, string> parms = new Dictionary<string, string>();

        /// <summary>
        /// When set, the result is the Base64 text of the XML list of rows (as
        /// LockDataEncListByID.GetEncrypted writes it); otherwise the rows are XML elements.
        /// </summary>
        public bool IsDataEncoded { get; set; }

        public List<LockDataEnc> List { get; private set; } = new List<LockDataEnc>();

        public SOAPHelper(string _metodo)
        {
            metodo = _metodo;
        }

        /// <summary>
        /// Makes the call. Returns true once a reply has been read into List; throws when no
        /// address is set, the service cannot be reached, or it answers with an error or fault.
        /// </summary>
        public bool check()
        {
            string url = Environment.GetEnvironmentVariable(URL_SETTING);
            if (String.IsNullOrWhiteSpace(url))
                throw new InvalidOperationException(URL_SETTING + " is not set");

            XNamespace ns = SOAP_NAMESPACE;
            XDocument peticion = new XDocument(
                new XElement(soapEnv + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soapEnv),
                    new XElement(soapEnv + "Body",
                        new XElement(ns + metodo, parms.Select(p => new XElement(ns + p.Key, p.Value))))));

            string respuesta;
            using (HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
            {
                HttpRequestMessage mensaje = new HttpRequestMessage(HttpMethod.Post, url);
                mensaje.Content = new StringContent(peticion.ToString(), Encoding.UTF8, "text/xml");
                mensaje.Headers.Add("SOAPAction", "\"" + SOAP_NAMESPACE + metodo + "\"");
                using (HttpResponseMessage resp = cliente.Send(mensaje))
                {
                    respuesta = new StreamReader(resp.Content.ReadAsStream()).ReadToEnd();
                    XElement fault = String.IsNullOrWhiteSpace(respuesta) ? null : XDocument.Parse(respuesta).Descendants(soapEnv + "Fault").FirstOrDefault();
                    if (fault != null)
                        throw new InvalidOperationException("SOAP fault: " + (string)fault.Element("faultstring"));
                    resp.EnsureSuccessStatusCode();
                }
            }

            XElement resultado = XDocument.Parse(respuesta).Descendants().FirstOrDefault(e => e.Name.LocalName == metodo + "Result");
            if (resultado == null)
                throw new InvalidOperationException("No " + metodo + "Result in the reply");

            if (IsDataEncoded)
            {
                if (String.IsNullOrWhiteSpace(resultado.Value))
                    return true;
                string xml = Encoding.UTF8.GetString(Convert.FromBase64String(resultado.Value.Trim()));
                List = (List<LockDataEnc>)new XmlSerializer(typeof(List<LockDataEnc>)).Deserialize(new StringReader(xml));
            }
            else
            {
                XmlSerializer ser = new XmlSerializer(typeof(List<LockDataEnc>), null, null,
                    new XmlRootAttribute(resultado.Name.LocalName) { Namespace = resultado.Name.NamespaceName }, resultado.Name.NamespaceName);
                List = (List<LockDataEnc>)ser.Deserialize(resultado.CreateReader());
            }
            return true;
        }
    }
}
