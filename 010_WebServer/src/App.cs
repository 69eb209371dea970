/*
 * Bundles the state that controllers reach through ControllerBase.App: the request, session data,
 * response, settings, and the current controller and action names, all created non-null when App
 * is built.
 */
using System.Web;
using System.Web.SessionState;
using Em;
using EvriRio;

namespace WebServer {
// app layer in action

internal class App {

public ServerRequest Request        = new ServerRequest();
public SessionData Session          = new SessionData();
public ServerResponse Response      = new ServerResponse();
public ServerSettings Settings      = new ServerSettings();
public string CurrentController     = string.Empty;
public string CurrentAction         = string.Empty;

}

} // WebServer
