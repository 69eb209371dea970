/*
 * Handler that may rewrite an element's text by reference, returning a bool.
 */
namespace PrintForms.Editor {
	public delegate bool ElementEditTextEventHandler(ref string text);
}
