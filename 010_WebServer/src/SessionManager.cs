using System;
using System.Collections.Generic;

namespace WebServer
{
	/// <summary>
	/// Manage server side HTTP sessions
	/// </summary>
	class SessionManager
	{
		// Key in Dictionary is the SID, value is the real object doing stuff
		private static Dictionary<string, SessionData> sessions = new Dictionary<string, SessionData>();

		/// <summary>
		/// Returns a session object, based on SID and session duration in minutes
		/// </summary>
		/// <returns>SessionData object - instantiating new object if needed</returns>
		public static SessionData GetSession(string sid, int sessionDurationMinutes)
		{
			// The lookup and creation run under the lock. The Expires update below runs outside
			// it.
			SessionData rv = null;
			
			lock (sessions) {
				// An empty or unknown SID is never adopted. A new session gets a server-generated
				// id instead.
				if (sessions.ContainsKey(sid)) {
					// Session exists, assigning this as session object result
					rv = sessions[sid];
				} else {
					// Session doesn't exist, need to create such - both instantiating SessionData object, and generating new GUID
					rv = new SessionData();
					// A GUID without dashes: 32 hex characters.
					rv.SessionId = Guid.NewGuid().ToString().Replace("-", "");
					
					// Dispatch OnCreated event to session object created
					rv.OnCreated();
					
					// Storing session in session manager
					sessions[rv.SessionId] = rv;
				}
			}
			
			// Updating the while session duration, for then to be (automatically) destroyed in x minutes
			rv.Expires = DateTime.Now.AddMinutes(sessionDurationMinutes);
			
			// Return SessionData object to caller
			return rv;
		}

		/// <summary>
		/// Destroys an existing session, calling OnDestroyed event, and removing it from session object caches.
		/// </summary>
		/// <param name="sid">Session ID to destroy</param>
		public static void KillSession(string sid)
		{
			lock (sessions) {
				if (sessions.ContainsKey(sid)) {
					// OnDestroyed runs under the lock, before the entry is removed.
					sessions[sid].OnDestroyed();
					sessions.Remove(sid);
				}
			}
		}

		/// <summary>
		/// Kills all sessions who has an Expires date in the past.
		/// </summary>
		public static void KillExpiredSessions()
		{
			lock (sessions) {
				// Keys are collected first, because removing from a Dictionary while enumerating
				// its Keys throws.
				System.Collections.ArrayList expiredSessions = new System.Collections.ArrayList ();
				DateTime now = DateTime.Now;
				foreach (string sid in sessions.Keys) {
					// Compared against local DateTime.Now, the same clock GetSession uses to set
					// Expires.
					if (sessions [sid].Expires < now) {
						expiredSessions.Add (sid);
					}
				}
				foreach (string sid in expiredSessions) {
					sessions [sid].OnDestroyed ();
					sessions.Remove (sid);
				}
			}
		}
	}
}
