// Stands in for the tax services that the suite calls and that can't be reached here: the EU VIES
// checkVat service (SOAP 1.1), the tax registry lookup rgWsPublic2AfmMethod (SOAP 1.2 with a
// WS-Security UsernameToken) and the ΜΥΦ upload and packet status (multipart POST and GET with Basic
// authentication). Written from the suite's own clients (VIESService.cs, AADE/aadeSoap.cs, Kepyo
// MYF/MyfUploader.cs); it answers from the data file beside it (TaxServices.xml).
//
//   mono TaxServices.exe PORT [DATAFILE]
//
// listens on http://localhost:PORT/ and serves /vies, /registry, /myf/file and /myf/status/{id}.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace TaxServices
{
    static class Program
    {
        static readonly XNamespace soap11 = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace vies = "urn:ec.europa.eu:taxud:vies:services:checkVat:types";
        static readonly XNamespace soap12 = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        static readonly XNamespace rgService = "http://rgwspublic2/RgWsPublic2Service";
        static readonly XNamespace rg = "http://rgwspublic2/RgWsPublic2";

        static XElement data;
        /// <summary>The ΜΥΦ packets received, by id: the answer that their status gives.</summary>
        static readonly Dictionary<string, XElement> packets = new Dictionary<string, XElement>();

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            data = XElement.Load(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TaxServices.xml"));
            var http = new HttpListener();
            http.Prefixes.Add("http://localhost:" + port + "/");
            http.Start();
            Console.WriteLine("TaxServices listening on http://localhost:" + port + "/");
            while (true)
            {
                HttpListenerContext ctx = http.GetContext();
                try
                {
                    string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                    if (path == "/vies") checkVat(ctx);
                    else if (path == "/registry") registry(ctx);
                    else if (path == "/myf/file") myfUpload(ctx);
                    else if (path == "/myf/status" || path.StartsWith("/myf/status/")) myfStatus(ctx, path.Substring("/myf/status".Length).TrimStart('/'));
                    else answer(ctx, 404, "text/plain", "No service at " + path);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    try { answer(ctx, 500, "text/plain", ex.Message); } catch (Exception) { }
                }
            }
        }

        static XElement findVat(string country, string number)
        {
            return data.Elements("vat").FirstOrDefault(v => (string)v.Attribute("country") == country && (string)v.Attribute("number") == number);
        }

        static bool knownUser(string name, string password)
        {
            return data.Elements("user").Any(u => (string)u.Attribute("name") == name && (string)u.Attribute("password") == password);
        }

        /// <summary>VIES checkVat: valid, with name and address, for a listed number; not valid otherwise.</summary>
        static void checkVat(HttpListenerContext ctx)
        {
            XElement request = XDocument.Load(ctx.Request.InputStream).Descendants(vies + "checkVat").Single();
            string country = (string)request.Element(vies + "countryCode");
            string number = (string)request.Element(vies + "vatNumber");
            XElement vat = findVat(country, number);
            // The address on one line, "street number zip - city".
            string address = vat == null ? "" : string.Format("{0} {1} {2} - {3}", (string)vat.Attribute("street"), (string)vat.Attribute("no"), (string)vat.Attribute("zip"), (string)vat.Attribute("city"));
            var response = new XElement(vies + "checkVatResponse", new XAttribute("xmlns", vies.NamespaceName),
                new XElement(vies + "countryCode", country),
                new XElement(vies + "vatNumber", number),
                new XElement(vies + "requestDate", DateTime.Today.ToString("yyyy-MM-dd")),
                new XElement(vies + "valid", vat != null ? "true" : "false"),
                new XElement(vies + "name", vat == null ? "" : (string)vat.Attribute("name")),
                new XElement(vies + "address", address));
            answer(ctx, 200, "text/xml; charset=utf-8", envelope(soap11, response));
        }

        /// <summary>
        /// rgWsPublic2AfmMethod: the registry's fields for a listed Greek number, the error
        /// RG_WS_PUBLIC_WRONG_AFM for another, a SOAP fault for a wrong user or password.
        /// </summary>
        static void registry(HttpListenerContext ctx)
        {
            XDocument request = XDocument.Load(ctx.Request.InputStream);
            XElement token = request.Descendants(wsse + "UsernameToken").Single();
            if (!knownUser((string)token.Element(wsse + "Username"), (string)token.Element(wsse + "Password")))
            {
                var fault = new XElement(soap12 + "Fault",
                    new XElement(soap12 + "Code", new XElement(soap12 + "Value", "env:Sender")),
                    new XElement(soap12 + "Reason", new XElement(soap12 + "Text", new XAttribute(XNamespace.Xml + "lang", "el"), "Λάθος όνομα χρήστη ή κωδικός πρόσβασης")));
                answer(ctx, 500, "application/soap+xml; charset=utf-8", envelope(soap12, fault));
                return;
            }
            string afm = (string)request.Descendants(rg + "afm_called_for").Single();
            XElement vat = findVat("EL", afm);
            // The record's fields are written unprefixed, in the registry's own namespace.
            var record = vat == null
                ? new XElement(rg + "error_rec", new XAttribute("xmlns", rg.NamespaceName),
                    new XElement(rg + "error_code", "RG_WS_PUBLIC_WRONG_AFM"),
                    new XElement(rg + "error_descr", "Ο ΑΦΜ " + afm + " δεν είναι καταχωρημένος"))
                : new XElement(rg + "basic_rec", new XAttribute("xmlns", rg.NamespaceName),
                    new XElement(rg + "afm", afm),
                    new XElement(rg + "doy_descr", (string)vat.Attribute("doy")),
                    new XElement(rg + "onomasia", (string)vat.Attribute("name")),
                    new XElement(rg + "postal_address", (string)vat.Attribute("street")),
                    new XElement(rg + "postal_address_no", (string)vat.Attribute("no")),
                    new XElement(rg + "postal_zip_code", (string)vat.Attribute("zip")),
                    new XElement(rg + "postal_area_description", (string)vat.Attribute("city")),
                    new XElement(rg + "firm_flag_descr", (string)vat.Attribute("kind")));
            var response = new XElement(rgService + "rgWsPublic2AfmMethodResponse", new XAttribute(XNamespace.Xmlns + "srvc", rgService.NamespaceName),
                new XElement(rgService + "result", record));
            answer(ctx, 200, "application/soap+xml; charset=utf-8", envelope(soap12, response));
        }

        /// <summary>
        /// The ΜΥΦ upload: the multipart part that carries a file is the package; it is kept under a
        /// new id with its outcome, OK for a zip holding one XML file of packages, FAIL with the
        /// reason otherwise.
        /// </summary>
        static void myfUpload(HttpListenerContext ctx)
        {
            if (!authorized(ctx)) return;
            // Latin-1 maps each byte to one char and back, so the parts can be cut as text.
            Encoding bytes = Encoding.GetEncoding(28591);
            string body = bytes.GetString(readAll(ctx.Request.InputStream));
            string boundary = ctx.Request.ContentType.Split(';').Select(p => p.Trim()).First(p => p.StartsWith("boundary=")).Substring(9).Trim('"');
            string file = null;
            foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int headersEnd = part.IndexOf("\r\n\r\n");
                if (headersEnd < 0 || part.Substring(0, headersEnd).IndexOf("filename=", StringComparison.OrdinalIgnoreCase) < 0) continue;
                file = part.Substring(headersEnd + 4);
                // The CRLF before the next delimiter belongs to the delimiter.
                if (file.EndsWith("\r\n")) file = file.Substring(0, file.Length - 2);
            }

            string id = (packets.Count + 1).ToString();
            string reason = file == null ? "Δεν στάλθηκε αρχείο" : readPackage(bytes.GetBytes(file));
            var result = new XElement("result", new XElement("status", reason == null ? "OK" : "FAIL"), new XElement("id", id));
            if (reason != null) result.Add(new XElement("error", reason));
            packets[id] = result;
            Console.WriteLine("ΜΥΦ packet " + id + ": " + (reason ?? "OK"));
            answer(ctx, 200, "text/xml; charset=utf-8", result);
        }

        /// <summary>Null for a package it can read, else why not.</summary>
        static string readPackage(byte[] file)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(file), ZipArchiveMode.Read))
                {
                    if (zip.Entries.Count != 1 || !zip.Entries[0].Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                        return "Το αρχείο zip πρέπει να περιέχει ένα αρχείο xml";
                    XElement root;
                    using (Stream xml = zip.Entries[0].Open())
                        root = XElement.Load(xml);
                    List<XElement> packages = root.Name == "packages" ? root.Elements("package").ToList() : new List<XElement>();
                    if (packages.Count == 0)
                        return "Το xml δεν περιέχει πακέτο (packages/package)";
                    foreach (XElement package in packages)
                    {
                        string afm = (string)package.Attribute("actor_afm") ?? "";
                        int month, year;
                        if (afm.Length != 9 || !afm.All(char.IsDigit))
                            return "Λάθος ΑΦΜ υπόχρεου: " + afm;
                        if (!int.TryParse((string)package.Attribute("month"), out month) || month < 1 || month > 12
                            || !int.TryParse((string)package.Attribute("year"), out year) || year < 2000)
                            return "Λάθος περίοδος πακέτου " + afm;
                    }
                    return null;
                }
            }
            catch (InvalidDataException ex) { return "Το αρχείο δεν είναι zip: " + ex.Message; }
            catch (System.Xml.XmlException ex) { return "Το xml δεν διαβάζεται: " + ex.Message; }
        }

        /// <summary>The status of a packet: what was kept for its id, FAIL for an unknown id.</summary>
        static void myfStatus(HttpListenerContext ctx, string id)
        {
            if (!authorized(ctx)) return;
            XElement result;
            if (!packets.TryGetValue(id, out result))
                result = new XElement("result", new XElement("status", "FAIL"), new XElement("id", id), new XElement("error", "Άγνωστο πακέτο " + id));
            answer(ctx, 200, "text/xml; charset=utf-8", result);
        }

        /// <summary>Basic authentication against the users of the data file; 401 otherwise.</summary>
        static bool authorized(HttpListenerContext ctx)
        {
            string header = ctx.Request.Headers["Authorization"] ?? "";
            if (header.StartsWith("Basic "))
            {
                string[] user = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(new[] { ':' }, 2);
                if (user.Length == 2 && knownUser(user[0], user[1])) return true;
            }
            answer(ctx, 401, "text/plain; charset=utf-8", "Λάθος όνομα χρήστη ή κωδικός πρόσβασης");
            return false;
        }

        static XElement envelope(XNamespace soap, XElement body)
        {
            return new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + (soap == soap12 ? "env" : "soap"), soap.NamespaceName),
                new XElement(soap + "Body", body));
        }

        static void answer(HttpListenerContext ctx, int status, string contentType, object content)
        {
            string text = content is XElement ? "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + ((XElement)content).ToString(SaveOptions.DisableFormatting) : (string)content;
            byte[] buffer = new UTF8Encoding(false).GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = buffer.Length;
            ctx.Response.OutputStream.Write(buffer, 0, buffer.Length);
            ctx.Response.Close();
        }

        static byte[] readAll(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }
}
