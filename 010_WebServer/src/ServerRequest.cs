using System;
using System.Net;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Web;
using EvriRio;

namespace WebServer
{
	/// <summary>
	/// Represents an incoming HTTP request
	/// </summary>
	class ServerRequest
	{
        private HttpListenerRequest originalRequest;

		/// <summary>
		/// Base web server URL, but not incl. any local app path, i.e. root URL
		/// </summary>
		private string serverRootUrl = string.Empty;

		/// <summary>
		/// Original untainted query, before any parsing or tampering is done on it
		/// </summary>
		private string originalQuery = string.Empty;

		/// <summary>
		/// POST data that might have been a part of this request
		/// </summary>
		private string originalPOSTData = string.Empty;

		/// <summary>
		/// Table containing variable values parsed from query, and/or POST data.
		/// </summary>
		private Dictionary<string, string> variables = new Dictionary<string, string> ();

		/// <summary>
		/// Table containing cookie variables, which were sent along with the HTTP packet
		/// </summary>
		private Dictionary<string, string> cookies = new Dictionary<string, string> ();
		
        /// <summary>
        /// URI disected into segments/path's
        /// </summary>
        private List<string> pathSegments;
        
        /// <summary>
		/// Initializes the object - must be called prior to using the object
		/// </summary>
		public void Initialize(HttpListenerRequest request)
		{
            // Since object can be instantiated for each request, we might have old parsed variables stored
            // from the GET variables of the request, hence clearing them
			originalRequest = request;
			// Clears any state from a previous Initialize call on the same object.
			variables.Clear ();
			cookies.Clear ();
            
            // Parsing
			serverRootUrl = request.Url.Scheme + "://" + request.UserHostName + "/";
			originalQuery = request.Url.OriginalString;

			pathSegments = new List<string> ();
			// Segments of "/orders/list/" are "/", "orders/" and "list/". After decoding and
			// trimming they become "orders" and "list", and the root path yields an empty list.
			for(int i = 0; i < request.Url.Segments.Length; i++) {
				string current = request.Url.Segments[i];
				// UrlDecode also turns '+' into a space.
				current = HttpUtility.UrlDecode (current);
				current = current.Trim (new char[] { '/' });
				if (current.Length > 0) {
					pathSegments.Add (current);
				}
			}
			
			foreach(string key in request.QueryString.Keys) {
				// A query entry without '=' (for example "?flag") shows up under a null key and is
				// skipped.
				if (key == null)
					continue;
				variables[key] = SBCS_to_utf8(request.QueryString[key], request.ContentEncoding);
			}

			foreach(Cookie ac in request.Cookies) {
				cookies[ac.Name] = ac.Value;
			}
		}

        /// <summary>
        /// Converts from a SBCS to UTF8 if needed.
        ///
        /// PHP still can't handle UTF8 post's '-(
        /// </summary>
        private string SBCS_to_utf8(string val, Encoding encoding)
        {
            Encoding UTF8 = System.Text.Encoding.UTF8;

            // Re-reads the text's bytes in the request encoding as UTF-8. With a single-byte
            // encoding, "Ã©" (bytes C3 A9) becomes "é". With UTF-8 it is a round trip.
            byte[] arr = encoding.GetBytes(val);
            val = UTF8.GetString(arr);

            return val;
        }

        /// <summary>
        /// Call when needing to parse POST data - some sort of might be provided with the HTTP request.
        /// </summary>
        public void ParsePostFormData()
        {
            // If no POST data provided, just continue, nothing to parse
            if (!originalRequest.HasEntityBody)
                return;

            // Reading in MIME form data in a specific encoding
            Encoding encoding = System.Text.Encoding.UTF8;
            // The body is always read as UTF-8, whatever charset the request declares.
            StreamReader reader = new System.IO.StreamReader(originalRequest.InputStream, encoding);
            originalPOSTData = reader.ReadToEnd();
            reader.Close();
            
            // Sanity checking that we've fully read in InputStream, before closing it
            // Must be done even if no reads are occurring in this code, since we otherwise risk
            // corruption of the input pipe for this specific instance.
            originalRequest.InputStream.Close();

            // SOAP NOTE - If the POST is an SOAP call, it starts with a "<" character!!!!!!
            // If not checking for SOAP post - with post begins with "<"
            if (!originalPOSTData.StartsWith("<"))
            {
                // If SOAP - obviously not a MIME form data POST, so we skip parsing this
                NameValueCollection posts = HttpUtility.ParseQueryString(originalPOSTData, encoding);
                foreach (string key in posts.Keys)
                {
                    if (key == null)
                        continue;
                    // POST values overwrite query-string values with the same name.
                    variables[key] = SBCS_to_utf8(posts[key], encoding);
                }
            }
        }

        /// <summary>
        /// Returns a HTTP POST raw input stream to caller
        /// </summary>
        /// <returns>Raw HTTP input stream, if provided by HTTP caller, or null if no input stream has been provided.</returns>
        public Stream GetPostInputStream()
        {
            if (!originalRequest.HasEntityBody)
                return null;
            // Returns the live request stream, which can be read only once.
            return originalRequest.InputStream;
        }

        /// <summary>
        /// The root URL of the server without any application path
        /// </summary>
		public string ServerRootUrl
		{
			get { return serverRootUrl; }
		}

		/// <summary>
		/// The original, untainted and original URL query part
		/// </summary>
		public string OriginalQuery
		{
			get { return originalQuery; }
		}
        
        /// <summary>
        /// The original POST data uploaded as a part of the HTTP request
        /// </summary>
        public string OriginalPOSTData
        {
            get { return originalPOSTData; }
        }

		/// <summary>
		/// Table of all segments / path's that are provided in query
		/// </summary>
		public List<string> PathSegments
		{
			get { return pathSegments; }
		}

		/// <summary>
		/// Peeks at the next available path segment
		/// </summary>
		/// <returns>String value of path segment peeked at</returns>
		public string PathSegmentPeek()
		{
			if (pathSegments.Count == 0)
				return string.Empty;
			return pathSegments[0];
		}

		/// <summary>
		/// Pops next available path segment/element
		/// </summary>
		/// <returns>String value of path segment</returns>
		public string PathSegmentShift()
		{
			if (pathSegments.Count == 0)
				return string.Empty;
			string rv = pathSegments[0];
			// Shifting consumes the segment. Router relies on this to move from controller to
			// action to any remaining arguments.
			pathSegments.RemoveAt(0);
			return rv;
		}

		/// <summary>
		/// Special method that returns an int value for a named variable
		/// </summary>
		public int GetIntVariable(string varName, int defaultValue)
		{
			if (!variables.ContainsKey(varName))
				return defaultValue;
			int rv = 0;
			// A present but non-numeric value also returns the default.
			if (!int.TryParse(variables[varName], out rv))
				return defaultValue;
			return rv;
		}

		/// <summary>
		/// Special method that returns a string value for a named variable
		/// </summary>
		public string GetStringVariable(string varName, string defaultValue)
		{
			if (!variables.ContainsKey(varName))
				return defaultValue;
			return variables[varName];
		}

		/// <summary>
		/// All variable values dug out from query, and possibly from POST data
		/// </summary>
		public Dictionary<string, string> Variables
		{
			get { return variables; }
		}

		/// <summary>
		/// All cookies that was provided along with HTTP request
		/// </summary>
		public Dictionary<string, string> Cookies
		{
			get { return cookies; }
		}
	}
}
