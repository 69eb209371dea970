using System;
using System.Net;
using System.Text;
using System.Collections;
using EvriRio;

namespace WebServer
{
	/// <summary>
	/// Represents an outgoing response for an HTTP request
	/// </summary>
	class ServerResponse
	{
        /// <summary>
        /// Original response object that we wrap for calling caller
        /// </summary>
		private HttpListenerResponse listenerResponse;

        /// <summary>
        /// How long we should keep HTTP cookies for checking for HTTP sessions isn't provided
        /// </summary>
		private int cookiesDurationMinutes;

        /// <summary>
        /// Hashtable containing all the cookies that should be provided back to the caller
        /// </summary>
		private Hashtable cookies = new Hashtable();
        
        /// <summary>
        /// If set - we'll scatter a HTTP redirection response instead of whatever it is we're doing
        /// </summary>
        private string redirection_url;

        /// <summary>
        /// Default MIME content type. Defaults to "text/html" - which is pretty normal.
        /// </summary>
		private string content_type = "text/html";
		
		/// <summary>
		/// Once true, headers and status have been sent. From then on SetCookie, Redirect and
		/// SetContentType throw.
		/// </summary>
		private bool beforeContentExecuted = false;
        
        /// <summary>
        /// Initializes the response object
        /// </summary>
		public void Initialize(HttpListenerResponse response, int cookiesDurationMinutes)
		{
			listenerResponse = response;
			this.cookiesDurationMinutes = cookiesDurationMinutes;
			// Reset, so a reused object can send headers again.
			beforeContentExecuted = false;
		}

        /// <summary>
        /// Redirects to another URL
        /// </summary>
        /// <param name="new_url">URL to redirect to</param>
        public void Redirect(string new_url)
        {
            // Sanity checking
            if (beforeContentExecuted)
                throw new Exception("Cannot set cookie, have already started the output stream");
            // Only recorded here. beforeContent applies it, so Redirect must be called before the
            // first Write.
            redirection_url = new_url;
        }

        /// <summary>
        /// Sets a cookie we should send back - later on
        /// </summary>
        /// <param name="key">Name of cookie we should set</param>
        /// <param name="value">Value of cookie</param>
        public void SetCookie(string key, string value)
        {

            // Sanity checking
            if (beforeContentExecuted)
                throw new Exception("Cannot set cookie, have already started the output stream");

            // Setting cookie value
            cookies[key] = value;
        }
        
        /// <summary>
        /// Sets the content type we should send back to client.
        /// 
        /// Default is "text/html" which is "normal" HTML
        /// </summary>
        /// <param name="content_type">New content type, such as "text/plain" to get a text document or such</param>
        public void SetContentType(string content_type)
        {
            if (beforeContentExecuted)
                throw new Exception("Cannot set cookie, have already started the output stream");
            this.content_type = content_type;
        }

        /// <summary>
        /// Writes a line of text back to HTTP caller
        /// </summary>
        /// <param name="line">The line of text to write back.</param>
        public void Write(string line)
        {
            // Checking if our page is started - and if not, start it!
            if (!beforeContentExecuted)
                beforeContent();

			// Provided as debug lines
            QuarofenLog.Debug(line);

            // Writing response back to caller
			byte[] writeThis = Encoding.UTF8.GetBytes(line);
			// Write errors are logged and swallowed, so a client that has gone away does not abort
			// the action partway through.
			try {
				listenerResponse.OutputStream.Write (writeThis, 0, writeThis.Length);
				listenerResponse.OutputStream.Flush ();
			} catch (Exception e) {
				QuarofenLog.Error ("ServerResponse.Write(): Exception occured while writting response:\r\n\t" + e.ToString ());

				// Do nothing - stream have been closed by caller
			}
        }

        /// <summary>
        /// Wrapper helper method on Write() adding CR+LF to then end of line
        /// </summary>
        /// <see cref="Write"/>
        /// <param name="line">The line to write back to caller.</param>
        public void WriteLine(string line)
        {
            // Two separate writes, each flushed.
            Write (line);
			Write ("\r\n");
        }
        
        /// <summary>
        /// Call when done writing content back to caller
        /// </summary>
        public void FinalizeResponse()
        {
            // This is a bit "weird" - the check that may look like a waste of time, is *critical* to be able to
            // call this method to update header information, even if we haven't written anything back to caller
            if (!beforeContentExecuted)
                beforeContent();
            
            // Checking that we have killed the pipe properly...
            listenerResponse.OutputStream.Flush();
			// Closing ends the response, and this object cannot write again after it.
			listenerResponse.Close();
        }

        /// <summary>
        /// Start writing down our http response.
        /// </summary>
        private void beforeContent()
        {
            // Adding all our cookies - IF we have any
            foreach (string key in cookies.Keys)
            {
				DateTime expires = DateTime.UtcNow.AddMinutes (cookiesDurationMinutes);
				// Expiry is counted from now for each cookie. The "r" format gives the RFC 1123
				// form that the Expires attribute expects.
				string value = key + "=" + (string)cookies [key] + "; Path=/; Expires=" + expires.ToString ("r");
				listenerResponse.AppendHeader ("Set-Cookie", value);
            }
            
            // Redirecting (if needed) before we do anything else
            if (null != redirection_url && redirection_url.Length > 0)
            {
                // Sending back 302 HTTP status code, in addition to the preformatted HTML afterwards
                listenerResponse.StatusCode = 302;
                // Cookies were appended above, so they also go out with the 302.
                listenerResponse.RedirectLocation = redirection_url;
                byte[] writeThis = Encoding.UTF8.GetBytes("\r\n\r\n<a href=\"" + redirection_url + "\">" + redirection_url + "</a>");
                listenerResponse.OutputStream.Write (writeThis, 0, writeThis.Length);
                listenerResponse.OutputStream.Flush ();
                // The stream is closed after the link body, so later Write calls fail and are only
                // logged.
                listenerResponse.OutputStream.Close();
            }
            else
            {
                // Returning a normal page response
                listenerResponse.ContentType = content_type;
            }

			// Set last, so a failure while sending headers lets a later call try again.
			beforeContentExecuted = true;
        }
	}
}
