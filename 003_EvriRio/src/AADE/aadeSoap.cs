/*
 * Looks up a tax identifier through a SOAP 1.2 web service and keeps the returned registration
 * details in static fields. doRequest builds the envelope with getXMLString, which carries a
 * WS-Security username token and the identifier, and posts it over TLS 1.2 to a URL read from
 * LocalStorage. The raw response text then goes to parseWebResponse, which fills Doy, Company,
 * Address, Zip, City and flagDescr by plain substring search through getXmlData. All results sit
 * in shared static fields, so callers read them after doRequest returns, and each call overwrites
 * what an earlier call stored.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Security;
using System.Xml;

namespace EvriRio.AADE {
    
    public static class aadeSoap {
        public static string Doy;
        public static string Company;
        public static string Address;
        public static string Zip;
        public static string City;
        /// <summary>
        /// Set only when a response was read: true when it lacked the wrong-identifier marker,
        /// false when it had it.
        /// </summary>
        public static bool vatFound;
        public static string flagDescr;



        /// <summary>
        /// Each value goes through SecurityElement.Escape, so characters such as &lt; or &amp;
        /// become entities and the text stays well-formed for the LoadXml call in doRequest;
        /// afm_called_by is sent empty.
        /// </summary>
        private static string getXMLString(string userName, string pass, string reqAfm) {
            StringBuilder builder = new StringBuilder();

            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            builder.Append("<env:Envelope xmlns:env=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:ns1 =\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:ns2=\"http://rgwspublic2/RgWsPublic2Service\" xmlns:ns3=\"http://rgwspublic2/RgWsPublic2\">");
            builder.Append("   <env:Header>");
            builder.Append("      <ns1:Security>");
            builder.Append("         <ns1:UsernameToken>");
            builder.Append("            <ns1:Username>" + SecurityElement.Escape(userName) + "</ns1:Username>");
            builder.Append("            <ns1:Password>" + SecurityElement.Escape(pass) + "</ns1:Password>");
            builder.Append("         </ns1:UsernameToken>");
            builder.Append("      </ns1:Security>");
            builder.Append("   </env:Header>");
            builder.Append("   <env:Body>");
            builder.Append("      <ns2:rgWsPublic2AfmMethod>");
            builder.Append("         <ns2:INPUT_REC>");
            builder.Append("            <ns3:afm_called_by/>");
            builder.Append("            <ns3:afm_called_for>" + SecurityElement.Escape(reqAfm) + "</ns3:afm_called_for>");
            builder.Append("         </ns2:INPUT_REC>");
            builder.Append("      </ns2:rgWsPublic2AfmMethod>");
            builder.Append("   </env:Body>");
            builder.Append("</env:Envelope>");

            return builder.ToString();
        }

        public static bool doRequest(string userName, string userPass, string reqAfm) {
            // This setting is process-wide, so it also applies to every later request made through
            // ServicePointManager in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            bool Result = false;

            string RequestString = getXMLString(userName, userPass, reqAfm);
            // The "AadeUrl" key overrides the endpoint; the second argument is used when no value
            // is stored.
            string url = LocalStorage.LoadKey("AadeUrl", "https://www1.gsis.gr/wsaade/RgWsPublic2/RgWsPublic2");

            HttpWebRequest request = CreateWebRequest(url);

            XmlDocument soapEnvelopeXml = new XmlDocument();
            // With no resolver, loading the envelope fetches no external resources; LoadXml runs
            // outside the try, so malformed text throws to the caller.
            soapEnvelopeXml.XmlResolver = null;
            soapEnvelopeXml.LoadXml(RequestString);

            // Opening and writing the request stream also happen outside the try, so connection
            // failures propagate instead of returning false.
            using (Stream stream = request.GetRequestStream()) {
                soapEnvelopeXml.Save(stream);
            }

            // Any failure while reading the response, including HTTP error statuses raised as
            // WebException, is swallowed: Result stays false and vatFound keeps its earlier value.
            try {
                using (WebResponse Serviceres = request.GetResponse()) {
                    using (StreamReader rd = new StreamReader(Serviceres.GetResponseStream())) {
                        // A true return only means a response arrived and was parsed; whether the
                        // identifier exists is in vatFound.
                        vatFound = parseWebResponse(rd.ReadToEnd());
                        Result = true;
                    }
                }
            } catch (Exception) {
            }
            return Result;
        }

        private static HttpWebRequest CreateWebRequest(string url) {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.ContentType = "application/soap+xml";
            webRequest.Method = "POST";
            return webRequest;
        }

        private static bool parseWebResponse(string webResp) {
            // nothing found
            if (webResp.IndexOf("RG_WS_PUBLIC_WRONG_AFM") > -1) {
                return false;
            }

            Doy = getXmlData("doy_descr", webResp);
            Company = getXmlData("onomasia", webResp);
            Address = getXmlData("postal_address", webResp);
            string num = getXmlData("postal_address_no", webResp);
            // The street number is appended unless it is "0"; address "X" with number "12" gives
            // "X 12".
            if (num.Trim() != "0") {
                Address = Address + " " + num;
            }
            Zip = getXmlData("postal_zip_code", webResp);
            City = getXmlData("postal_area_description", webResp);
            flagDescr = getXmlData("firm_flag_descr", webResp);

            return true;

        }

        /// <summary>
        /// Finds the first occurrence of an exact, unprefixed tag pair, so a namespace prefix would
        /// not match and entities stay encoded. Because the opening key includes '&gt;', searching
        /// "postal_address" does not hit "&lt;postal_address_no&gt;". A missing closing tag, or a
        /// self-closing tag, yields an empty string.
        /// </summary>
        private static string getXmlData(string xmlKey, string xmlData) {
            string res = "";
            string KEY1 = "<" + xmlKey + ">";
            string KEY2 = "</" + xmlKey + ">";
            int where = xmlData.IndexOf(KEY1) + KEY1.Length;
            int whereEnd = xmlData.IndexOf(KEY2);
            if (whereEnd > -1) {
                int len = whereEnd - where;
                res = xmlData.Substring(where, len);
            } else {
                res = "";
            }
            return res;
        }


    }

}
