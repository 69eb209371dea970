/*
 * Sends a file by HTTP POST and looks up a submission status by HTTP GET, both with Basic
 * authentication. Each public method runs its work method through Quest.Progress and then reports
 * to the user with Quest.Inform. The work methods parse the XML reply and leave the outcome in
 * runtime_success and runtime_answerMessage, which the public methods read once Quest.Progress
 * returns. Username, Password and Filename (or StatusPackageId) must be set before the call.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Forms;

using EvriRio;

namespace Kepyo.MYF {
    class MyfUploader {
        /// <summary>
        /// Written only by the work methods. Upload returns it; PacketStatus does not use it.
        /// </summary>
        private bool runtime_success;
        private string runtime_answerMessage = String.Empty;

        public string Username = String.Empty;
        public string Password = String.Empty;
        public string Filename = String.Empty;
        public string UploadUrl = LocalStorage.LoadKey("MyfUploadUrl", "https://www1.gsis.gr/myf/oltp/api/post/file");
        public string StatusUrl = LocalStorage.LoadKey("MyfStatusUrl", "https://www1.gsis.gr/myf/oltp/api/post/status");
        /// <summary>
        /// Appended after a "/" to StatusUrl, so an empty value yields a URL ending in a slash.
        /// </summary>
        public string StatusPackageId = String.Empty;

        #region Upload file
        /// <summary>
        /// Returns false when Quest.Progress throws. Otherwise it shows the reply summary and
        /// returns whatever the work method stored in runtime_success.
        /// </summary>
        public bool Upload(Form ownerForm) {
            try {
                Quest.Progress("Αποστολή δεδομένων", new DoWorkEventHandler(uploadBg), null, ownerForm);
            }
            catch (Exception exc) {
                Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + exc.Message, ownerForm);
                return false;
            }
            Quest.Inform("Η εργασία ολοκληρώθηκε\r\n" + runtime_answerMessage, ownerForm);

            return runtime_success;
        }
        
        private void uploadBg(object sender, DoWorkEventArgs e) {
            BackgroundWorker bw = (BackgroundWorker)sender;

            bw.ReportProgress(10, "Σύνδεση...");

            // The boundary is a run of dashes plus the current tick count in hex, so it changes
            // from call to call. ncdBytes is the delimiter line: CRLF, "--", boundary, CRLF.
            string noCacheDateTime = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] ncdBytes = Encoding.ASCII.GetBytes("\r\n--" + noCacheDateTime + "\r\n");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(UploadUrl);
            // The header carries the bare boundary; the leading "--" appears only in the
            // delimiters written into the body.
            request.ContentType = "multipart/form-data; boundary=" + noCacheDateTime;
            request.Method = "POST";
            request.KeepAlive = true;
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;

            // Basic Authentication
            string authInfo = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(Username + ":" + Password));
            // The credentials are base64 of "Username:Password" encoded as ASCII, in which any
            // non-ASCII character becomes '?'.
            request.Headers.Add("Authorization: Basic " + authInfo);

            bw.ReportProgress(20, "Αποστολή αρχείου...");

            // The body is written in this order: delimiter, the Filename text, delimiter, part
            // headers, file bytes, closing delimiter.
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(ncdBytes, 0, ncdBytes.Length);

            // The full path as given is written as UTF-8 directly after the first delimiter, ahead
            // of any part headers.
            byte[] vs = System.Text.Encoding.UTF8.GetBytes(Filename);
            requestStream.Write(vs, 0, vs.Length);
            requestStream.Write(ncdBytes, 0, ncdBytes.Length);

            string contentTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
            // Only the last path segment goes into the Content-Disposition filename.
            string documentName = Path.GetFileName(Filename);
            string fileHeader = String.Format(contentTemplate, "file", documentName, "application/octet-stream");
            byte[] fileHeaderBytes = System.Text.Encoding.UTF8.GetBytes(fileHeader);
            requestStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);

            FileStream fileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[4096];
            int bytesRead = 0;

            // Copies in 4096-byte chunks and writes only bytesRead each time, so a short final
            // chunk sends no leftover bytes.
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0) {
                requestStream.Write(buffer, 0, bytesRead);
            }
            fileStream.Close();
            // The closing delimiter ends with "--", which marks the end of the multipart body.
            byte[] epilogue = System.Text.Encoding.ASCII.GetBytes("\r\n--" + noCacheDateTime + "--\r\n");
            requestStream.Write(epilogue, 0, epilogue.Length);
            // The request stream must be closed before GetResponse, or the request is not
            // complete.
            requestStream.Close();
            requestStream = null;

            bw.ReportProgress(30, "Αναμονή απάντησης...");

            WebResponse response = null;
            try {
                // An HTTP error status makes GetResponse throw a WebException, which reaches the
                // catch below.
                response = request.GetResponse();
                
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string answer = sr.ReadToEnd();
                XDocument ansDoc = XDocument.Parse(answer);

                // Expects a root element named "result" with "status" and "id" children. If one is
                // missing, Element returns null and reading .Value throws NullReferenceException.
                if (ansDoc.Element("result").Element("status").Value == "OK") {
                    runtime_answerMessage = "OK, ID: " + ansDoc.Element("result").Element("id").Value;
                    runtime_success = true;
                }
                else
                    if (ansDoc.Element("result").Element("status").Value == "PROCESSING") {
                        runtime_answerMessage = "PROCESSING, ID: " + ansDoc.Element("result").Element("id").Value;
                        runtime_success = true;
                    }
                else
                        if (ansDoc.Element("result").Element("status").Value == "FAIL") {
                            runtime_answerMessage = "FAILED, ID: " + ansDoc.Element("result").Element("id").Value;
                            runtime_answerMessage += "\r\n\r\nΣφάλματα:";
                            // Appends the text of every child of "result", including status and
                            // id, one per line.
                            foreach (XElement el in ansDoc.Element("result").Elements()) {
                                runtime_answerMessage += "\r\n" + el.Value;
                            }
                            runtime_success = false;
                        }
                else {
                            // An unknown status shows the raw reply and counts as failure.
                            runtime_answerMessage = "Η μορφή της απάντησης δεν αναγνωρίζεται:\r\n" + answer;
                            runtime_success = false;
                        }
            }
            catch (Exception exc) {
                // The exception is passed back to Quest.Progress's caller, where Upload catches
                // it.
                throw exc;
            }
            finally {
                // The response is closed on both the success and the exception paths.
                if (response != null) {
                    response.Close();
                    response = null;
                }
                request = null;
            }
        }
        #endregion


        /// <summary>
        /// Same flow as Upload, but the outcome is only shown to the user and nothing is returned.
        /// </summary>
        public void PacketStatus(Form ownerForm) {
            try {
                Quest.Progress("Αποστολή δεδομένων", new DoWorkEventHandler(packetStatusBg), null, ownerForm);
            }
            catch (Exception exc) {
                Quest.Inform("Παρουσιάστηκε σφάλμα:\r\n" + exc.Message, ownerForm);
                return;
            }
            Quest.Inform("Η εργασία ολοκληρώθηκε\r\n" + runtime_answerMessage, ownerForm);
        }

        private void packetStatusBg(object sender, DoWorkEventArgs e) {
            BackgroundWorker bw = (BackgroundWorker)sender;

            bw.ReportProgress(10, "Σύνδεση...");

            // The package id becomes the last URL segment. A GET request sends no body.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(StatusUrl + "/" + StatusPackageId);
            request.Method = "GET";
            request.KeepAlive = true;
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;

            // Basic Authentication
            string authInfo = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(Username + ":" + Password));
            request.Headers.Add("Authorization: Basic " + authInfo);

            bw.ReportProgress(30, "Αναμονή απάντησης...");

            WebResponse response = null;
            try {
                response = request.GetResponse();

                StreamReader sr = new StreamReader(response.GetResponseStream());
                string answer = sr.ReadToEnd();
                XDocument ansDoc = XDocument.Parse(answer);

                // Same status handling as in uploadBg: OK and PROCESSING count as success, FAIL
                // lists every child text, and anything else shows the raw reply.
                if (ansDoc.Element("result").Element("status").Value == "OK") {
                    runtime_answerMessage = "OK, ID: " + ansDoc.Element("result").Element("id").Value;
                    runtime_success = true;
                }
                else
                    if (ansDoc.Element("result").Element("status").Value == "PROCESSING") {
                        runtime_answerMessage = "PROCESSING, ID: " + ansDoc.Element("result").Element("id").Value;
                        runtime_success = true;
                    }
                    else
                        if (ansDoc.Element("result").Element("status").Value == "FAIL") {
                            runtime_answerMessage = "FAILED, ID: " + ansDoc.Element("result").Element("id").Value;
                            runtime_answerMessage += "\r\n\r\nΣφάλματα:";
                            foreach (XElement el in ansDoc.Element("result").Elements()) {
                                runtime_answerMessage += "\r\n" + el.Value;
                            }
                            runtime_success = false;
                        }
                        else {
                            runtime_answerMessage = "Η μορφή της απάντησης δεν αναγνωρίζεται:\r\n" + answer;
                            runtime_success = false;
                        }
            }
            catch (Exception exc) {
                throw exc;
            }
            finally {
                if (response != null) {
                    response.Close();
                    response = null;
                }
                request = null;
            }
        }

    }
}
