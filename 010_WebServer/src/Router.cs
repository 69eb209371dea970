using System;
using System.Reflection;

namespace WebServer
{
	class Router
	{
		/// <summary>
		/// Maps "/orders/list" to OrdersController.ListAction, consuming up to two path segments.
		/// The remaining segments stay in PathSegments for the action.
		/// </summary>
		public static void CallController(App app)
		{
			// Locate controller from 1st part of query path
			string controllerName = app.Request.PathSegments.Count == 0 ? "site" : app.Request.PathSegmentShift();
			// Only the first letter is upper-cased, and the type name must match exactly. For
			// example, "orders" becomes "OrdersController", but "ORDERS" does not match it.
			controllerName = char.ToUpper(controllerName[0]) + controllerName.Substring(1) + "Controller";
			ControllerBase controllerInstance = null;
			// Scans the executing assembly's types on every request. The first ControllerBase
			// subclass with that name is used.
			foreach (Type t in Assembly.GetExecutingAssembly().GetTypes()) {
				if (!t.IsClass) continue;
				if (!t.IsSubclassOf(typeof(ControllerBase))) continue;
				if (t.Name != controllerName) continue;
				controllerInstance = (ControllerBase)Activator.CreateInstance(t);
				break;
			}
			if (controllerInstance == null) {
				throw new Exception("Controller '" + controllerName + "' not found");
			}

			controllerInstance.App = app;

			// Locate action from 2nd part of query path
			string actionName = app.Request.PathSegments.Count == 0 ? "index" : app.Request.PathSegmentShift();
			actionName = char.ToUpper(actionName[0]) + actionName.Substring(1) + "Action";
			MethodInfo actionMethod = null;
			foreach (MethodInfo mi in controllerInstance.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
				if (mi.Name != actionName) continue;
				actionMethod = mi;
				break;
			}
			if (actionMethod == null) {
				throw new Exception("Action '" + actionName + "' not found in controller '" + controllerName + "'");
			}

			// Evaluate and convert arguments, based upon reflection and parameter names,
			// by fetching variables from request object with same names
			ParameterInfo[] parameters = controllerInstance.GetType().GetMethod(actionName).GetParameters();
			object[] arguments = new object[parameters.Length];
			int argI = 0;
			foreach (ParameterInfo pi in parameters) {
				// Every action parameter must be present as a request variable, even an int
				// parameter, or the request fails.
				if (!app.Request.Variables.ContainsKey(pi.Name)) {
					throw new Exception("Argument '" + pi.Name + "' not found for " + controllerName + "." + actionName);
				}
				if (pi.ParameterType == typeof(int)) {
					// An int variable that is present but not numeric becomes 0.
					arguments[argI] = app.Request.GetIntVariable(pi.Name, 0);
				} else if (pi.ParameterType == typeof(string)) {
					arguments[argI] = app.Request.GetStringVariable(pi.Name, string.Empty);
				} else {
					// Only int and string parameters can be bound.
					throw new Exception("Cannot handle type '" + pi.ParameterType.ToString() + "' of argument '" + pi.Name + "' of " + controllerName + "." + actionName + "()");
				}
				++argI;
			}

			// Set action name telling what we're doing this time around
			app.CurrentController = controllerName;
			// Set before BeforeAction so it can inspect which action is about to run.
			app.CurrentAction = actionName;

			// Calls beforeAction to see whether or not we should really continue
			if (controllerInstance.BeforeAction(actionName)) {

				// Call controller action
				actionMethod = controllerInstance.GetType().GetMethod(actionName);
				// Exceptions from the action arrive wrapped in a TargetInvocationException.
				// AfterAction is skipped when BeforeAction returns false or the action throws.
				actionMethod.Invoke(controllerInstance, arguments);

				// Call after action to cleanup
				controllerInstance.AfterAction();
			}
		}
	}
}
