using System;
using System.Net;
using System.Threading;
using System.IO;

using EvriRio;
using System.Web;

namespace WebServer
{
	/// <summary>
	/// Listens to traffic on the server port where this served
	/// is listening, and handle incoming connections
	/// </summary>
	class ServerListener
	{
		/// <summary>
		/// ServerSettings objects contains configuration settings for web-server - which
		/// was provided by this object during the calling of ServerListener::Start()
		/// </summary>
		private static ServerSettings ServerSettings = null;

		/// <summary>
		/// The port to listen to
		/// </summary>
		private static int Port = 0;
		
		/// <summary>
		/// The HttpListener instance - responsible for actual listening to incoming connections
		/// </summary>
		private static HttpListener listener = null;

		/// <summary>
		/// This is the thread we're actually listening on. When true - this thread starts another thread
		/// for calling handleIncomingRequest
		/// </summary>
		private static Thread listenerThread = null;
		
		/// <summary>
		/// How long a session with unused data should be kept alive
		/// </summary>
		private static int SessionDuration = 20;

		/// <summary>
		/// Starts our server listening thread
		/// </summary>
		public static void Start(ServerSettings settings)
		{
			// The database object is created and opened before the listener thread starts, so the
			// first request already finds it set.
			QuarofenLog.Info("Starting server listening thread");

			// Make sure session data is being "kept fresh"
			SessionDuration = settings.SessionDurationMinutes;

			// Creates the global Em object everyone else can use to talk to our database
			WebServerApp.EmDatabase = new Em.EmDatabase(new Em.EmEnvironment(WebServerApp.Environment), settings.CompanyId, new Year(settings.Year));
			WebServerApp.EmDatabase.OpenDatabase(false);

			// Port and settings must be assigned before the thread starts, because
			// listenerThreadMain and handleApplicationRequest read them.
			Port = settings.Port;
			ServerSettings = settings;
			listenerThread = new Thread(new ThreadStart(listenerThreadMain));
			listenerThread.Start ();
		}

		/// <summary>
		/// Stops server listening thread
		/// </summary>
		public static void Stop()
		{
			QuarofenLog.Info("Stopping server listening thread");
			if (listener != null) {
				// Stopping the listener makes the blocking GetContext throw, which ends the
				// listening loop.
				listener.Stop ();
			}
			if (listenerThread != null) {
				listenerThread.Abort ();
			}
			listener = null;
			listenerThread = null;
			if (WebServerApp.EmDatabase != null) {
				WebServerApp.EmDatabase.CloseDatabase ();
				WebServerApp.EmDatabase = null;
			}
		}

		/// <summary>
		/// This is the main thread in charge of listening - someone else must start us, and later stop this
		/// thread
		/// </summary>
		private static void listenerThreadMain()
		{
			QuarofenLog.Info("This is the listening thread, running");
			
			// Start listening
			string listener_prefix = "http://*:" + Port + "/";
			listener = new HttpListener ();
			listener.Prefixes.Add (listener_prefix);
			listener.Start ();
			while (true) {
				HttpListenerContext context = null;
				try {
					// Blocks until a request arrives or the listener is stopped.
					context = listener.GetContext ();
				} catch {

					// Server was stopped, kicking out so we can terminate thread cleanly
					break;
				}

				QuarofenLog.Info ("Got incoming request from " + context.Request.RemoteEndPoint.Address.ToString () + ", starting handling thread");
				// Each request gets its own thread, so the loop returns to GetContext at once.
				// Handlers therefore run concurrently.
				Thread t = new Thread (new ParameterizedThreadStart (handleIncomingRequest));
				t.Start (context);
			}
		}
		
		// Responsible for handling incoming HTTP requests
		private static void handleIncomingRequest(object arg)
		{
			QuarofenLog.Info("This is the call handling thread, running");
			HttpListenerContext context = arg as HttpListenerContext;
			
			// First give the request to handleStaticFileRequest, for deciding whether or not this is
			// a static file we should serve instead of a .NET method - as of consistency reasons, ALL
			// requests are being piped through handleApplicationRequest instead - if the request
			// is not for a static resource
			if (handleStaticFileRequest(context))
                return;
			handleApplicationRequest(context);
		}

		/// <summary>
		/// Responsible for disecting HTTP request, and see wether or not we should serve a static file,
		/// or treat this as a .NET application request.
		/// </summary>
		/// <param name="listener_context">The HTTP request</param>
		/// <returns>True if static file was returned in response to HTTP request</returns>
		private static bool handleStaticFileRequest(HttpListenerContext listener_context)
		{
			string relativePath = listener_context.Request.Url.LocalPath;
			string webRoot = Path.Combine(QuarofenPath.GetApplicationRelativePath(), "WebRoot");
			// LocalPath is already unescaped. For example, "/css/site.css" becomes WebRoot +
			// "\css\site.css" on Windows.
			string absPath = webRoot + relativePath.Replace('/', Path.DirectorySeparatorChar);

			// Only files below the web root are served as static files
			if (!isInsideFolder(webRoot, absPath))
				return false;

			// If it doesn't exist, we continue by returning false
			if (!File.Exists(absPath))
				return false;

			// File exists, hence we decide to stream this one back to caller
			listener_context.Response.StatusCode = 200;
			try
			{
				FileStream stream = File.OpenRead(absPath);
				// A Content-Length header is sent only for non-empty files.
				if (stream.Length > 0)
					listener_context.Response.ContentLength64 = stream.Length;

				// Streaming in chunks of 64k - should be a decent speed
				byte[] buffer = new byte[1024 * 64];
				int bytesRead = stream.Read(buffer, 0, buffer.Length); 
				while (bytesRead > 0)
				{
					listener_context.Response.OutputStream.Write(buffer, 0, bytesRead);
					bytesRead = stream.Read(buffer, 0, buffer.Length);
				}
				stream.Close();
				listener_context.Response.OutputStream.Close();
			}
			catch
			{
				// Ignoring this here ...!!
				// Will be ordinary exceptions that we're trying to write to a closed pipe, if client has gone away etc
			}
			// Returns true even when streaming failed, so the request never also reaches the
			// application route.
			return true;
		}

		/// <summary>
		/// Returns true if the resolved path lies below the given folder
		/// </summary>
		private static bool isInsideFolder(string folder, string path)
		{
			try
			{
				// Appending the separator stops "WebRoot2" from passing as inside "WebRoot". The
				// comparison ignores case.
				string root = Path.GetFullPath(folder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
				string full = Path.GetFullPath(path);
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				// Any path that GetFullPath rejects counts as outside the folder.
				return false;
			}
		}

		/// <summary>
		/// Handles application request - i.e. requests that end up with MVC controller classes
		/// </summary>
		/// <param name="listener_context">Listener context, which state will contain incoming HTTP request</param>
		private static void handleApplicationRequest(HttpListenerContext listener_context)
		{
			App app = new App ();

			// Parsing HTTP request
			app.Request.Initialize (listener_context.Request);
			// Form posts (login, quantities, comments) give their fields as variables; the tablet's
			// XML posts keep their body for GetPostInputStream.
			if (listener_context.Request.ContentType != null && listener_context.Request.ContentType.StartsWith ("application/x-www-form-urlencoded"))
				app.Request.ParsePostFormData ();

			// Creating HTTP response
			app.Response.Initialize (listener_context.Response, SessionDuration);

			// Getting HTTP session object
			string sid = app.Request.Cookies.ContainsKey ("SID") ? app.Request.Cookies ["SID"] : string.Empty;
			// An empty or unknown SID gets a new session with a fresh id. The cookie is re-sent on
			// every request to push its expiry forward. This must happen before any output,
			// because SetCookie throws once writing has started.
			app.Session = SessionManager.GetSession (sid, SessionDuration);
			app.Response.SetCookie ("SID", app.Session.SessionId);

			// Assigning configuration settings to app
			app.Settings = ServerSettings;
			
			QuarofenLog.Info("Handling application request " + app.CurrentController + "/" + app.CurrentAction);
			try {
				// Routing the call to the correct controller and action for treatment
				Router.CallController (app);
				
			} catch (Exception e) {

				// Uggh, something went terribly wrong! This is a mistake that caused an exception!
				// Sending back ungly exception message to caller, and hope developer finds this error
				// and wrties a Quality Assurance assertion telling this code is IMPOSSIBLE to reach!
				QuarofenLog.Error("Exception while handling application request:\r\n" + e.ToString());
				app.Response.WriteLine ("<html><body>");
				app.Response.WriteLine ("<h1>Exception in request handler!</h1>");
				app.Response.WriteLine ("<pre>");
				app.Response.WriteLine (HttpUtility.HtmlEncode (e.Message));
				app.Response.WriteLine ("</pre>");
				app.Response.WriteLine ("</body></html>");
			}

			// Kicking back HTTP response to caller - CLEANING UP RESOURCE!!!
			app.Response.FinalizeResponse();
		}
	}
}
