/*
 * A small hand-written XML toolkit. Node holds a name, text, an EmptyElement flag, attributes and
 * children. XmlParser builds Nodes from a stream, XmlFormatter turns them back into tab-indented
 * text, and XmlEncoder escapes and unescapes &, <, > and, inside attributes, the double quote. The
 * parser reads either whole documents into a NodesList or, through ParseByChunk, hands each
 * element whose name is in a given set to a callback, fully built, together with the stack of open
 * ancestors. Lookups in AttributesList and NodesList ignore case and return the first match.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace EvriRio.XML
{
	public class AttributesList : List<Attribute>
	{
		public Attribute FindByName(string name)
		{
			// Both sides are lowercased with the current culture. name must not be null, or
			// ToLower throws.
			name = name.ToLower();

			for (int i = 0; i < Count; ++i)
			{
				if (this[i].Name.ToLower() == name)
				{
					return this[i];
				}
			}

			return null;
		}
	}

	// the user can either get the format string of a single node, or of a range of nodes
	public class XmlFormatter
	{
		public static string Format(Node node)
		{
			return Format(node, string.Empty);
		}

		public static string Format(NodesList nodes)
		{
			return Format(nodes, string.Empty);
		}

		/// <summary>
		/// Each top-level node starts at indentation level 0, after base_indentation.
		/// </summary>
		public static string Format(NodesList nodes, string base_indentation)
		{
			StringBuilder sb = new StringBuilder();

			foreach (Node node in nodes)
			{
				formatNode(node, base_indentation, 0, false, sb);
			}

			return sb.ToString();
		}

		public static string Format(Node node, string base_indentation)
		{
			StringBuilder sb = new StringBuilder();
			formatNode(node, base_indentation, 0, false, sb);
			return sb.ToString();
		}

		public static string FormatStartTag(Node node, string base_indentation)
		{
			StringBuilder sb = new StringBuilder();
			formatNode(node, base_indentation, 0, true, sb);
			return sb.ToString();
		}

		public static string FormatEndTag(Node node, string base_indentation)
		{
			// Counterpart to FormatStartTag, for writing a node's content between the two by hand.
			// It ends with CRLF, which the start tag does not.
			return base_indentation + "</" + node.Name + ">\r\n";
		}

		private static void formatNode(Node node, string base_indentation, int indentation_level, bool opening_only, StringBuilder sb)
		{
			// A node without a name is skipped entirely, together with its attributes and
			// children.
			if (node.Name == null || node.Name.Length == 0)
			{
				return;
			}

			sb.Append(base_indentation);

			sb.Append(new string('\t', indentation_level));

			sb.Append("<");
			sb.Append(node.Name);

			foreach (Attribute attribute in node.Attributes)
			{
				sb.Append(" ");
				sb.Append(attribute.Name);
				sb.Append("=\"");
				// Every attribute is written in double quotes, the only form XmlParser reads back.
				sb.Append(XmlEncoder.Encode(attribute.Value, true));
				sb.Append("\"");
			}

			if (node.EmptyElement)
			{
				sb.Append(" />");
				sb.Append("\r\n");
			}
			else
			{

				sb.Append(">");

				// FormatStartTag stops here with no newline. An empty element is still written in
				// full, as "<x />" with CRLF.
				if (opening_only)
				{
					return;
				}

				// Text follows '>' directly, and children start on a new line. For example, a with
				// text "hi" and one empty-text child b gives "<a>hi\r\n\t<b></b>\r\n</a>\r\n".
				if (node.Text != null)
				{
					sb.Append(XmlEncoder.Encode(node.Text, false));
				}

				if (node.Children != null && node.Children.Count > 0)
				{
					sb.Append("\r\n");

					foreach (Node child in node.Children)
					{
						formatNode(child, base_indentation, indentation_level + 1, false, sb);
					}

					sb.Append(base_indentation);
					sb.Append(new string('\t', indentation_level));
				}

				sb.Append("</");
				sb.Append(node.Name);
				sb.Append(">");
				sb.Append("\r\n");
			}
		}
	}

	/// <summary>
	/// Parser for a small XML subset. After '&lt;' only an identifier character, '/' or the '?' of
	/// a declaration (skipped) is accepted, so a comment throws. Attribute values must use double
	/// quotes. Errors are plain Exceptions that carry lineNo.
	/// </summary>
	public class XmlParser
	{
		/// <summary>
		/// The reader lives as long as the parser; nothing in the class closes it or the stream.
		/// </summary>
		public XmlParser(Stream stream, Encoding encoding)
		{
			reader = new StreamReader(stream, encoding);
		}

		public void ParseByChunk(string[] nodeNames, XmlParserNodeFoundEventHandler handler)
		{
			// Holds the open ancestors of the current position. Elements not in nodeNames are
			// pushed at their start tag and popped at their end tag, so for the handler
			// stack.Peek() is the matched element's nearest open ancestor.
			Stack<Node> nodesStack = new Stack<Node>();

			while (true)
			{
				skipWhitespace();
				if (reader.EndOfStream)
				{
					break;
				}

				readExpecting('<', "Expected '<', in line " + lineNo);
				// A "<?...?>" declaration is skipped wherever it appears at this level.
				if (skipDeclaration()) continue;

				if (isIdentifierChar())
				{
					Node node = parseStartTag(true);

					// Contains here is LINQ on the array and is case-sensitive, unlike FindByName.
					// A matched element is read whole, so elements nested inside it never reach
					// the handler on their own.
					if (nodeNames.Contains(node.Name))
					{
						parseContentAndEndTag(node);

						QuarofenLog.Debug(node.ToDebugXmlString(nodesStack.Count), null);

						if (handler != null)
						{
							handler(node, nodesStack);
						}
					}
					else
					{
						QuarofenLog.Debug("<" + node.Name + ">", null);
						// "<x/>" opens and closes at once, so it is not pushed; no end tag would
						// come to pop it.
						if (!node.EmptyElement) nodesStack.Push(node);
					}
				}
				else if (isSlash())
				{
					if (nodesStack.Count == 0)
					{
						throw new Exception("Close tag, but no tags in the stack!");
					}

					string nodeName = parseEndTag(true);

					// An end tag must match the innermost open element exactly, case included.
					if (nodesStack.Peek().Name != nodeName)
					{
						throw new Exception("Was expecting a </" + nodesStack.Peek().Name + ">");
					}

					QuarofenLog.Debug("</" + nodesStack.Peek().Name + ">", null);
					nodesStack.Pop();
				}
			}
		}

		/// <summary>
		/// Reads consecutive top-level elements until end of stream. Only whitespace may come
		/// between them, since anything else fails the expected '&lt;'.
		/// </summary>
		public NodesList ParseFullDocument()
		{
			NodesList children = new NodesList();

			while (!reader.EndOfStream)
			{
				Node node = parseStartTag(false);
				parseContentAndEndTag(node);

				QuarofenLog.Debug(node.ToDebugXmlString(1), null);

				children.Add(node);

				// skip the trailing whitespace
				skipWhitespace();
			}

			return children;
		}

		private Node parseStartTag(bool haveReadTheOpeningAngleBracket)
		{
			Node node = new Node();
			bool emptyElement = false;

			skipWhitespace();

			if (!haveReadTheOpeningAngleBracket)
			{
				readExpecting('<', "Expecting tag start");
				// After a declaration the next tag is read by recursion, which also handles
				// several declarations in a row.
				if (skipDeclaration()) return parseStartTag(false);
			}

			node.Name = getIdentifier();

			while (true)
			{
				skipWhitespace();
				if (!isIdentifierChar())
				{
					break;
				}

				Attribute attribute = parseAttribute(node);
				node.Attributes.Add(attribute);
			}

			// isTagEnd consumes the '/' of "/>", leaving only '>' for readExpecting. For example,
			// "<br/>" gives EmptyElement true.
			if (isTagEnd(ref emptyElement))
			{
				node.EmptyElement = emptyElement;
				readExpecting('>', "Expected '>'");
			}
			else
			{
				throw new Exception("Expecting tag end or attribute, in line " + lineNo);
			}

			return node;
		}

		private Attribute parseAttribute(Node node)
		{
			Attribute attribute = new Attribute();
			attribute.Name = getIdentifier();

			readExpecting('=', "Expecting '=' after attribute " + attribute.Name + ", in line " + lineNo);
			readExpecting('"', "Expecting double quote (\") after attribute " + attribute.Name + ", in line " + lineNo);
			// The value runs to the next raw double quote, and an escaped &quot; inside it is
			// decoded only after the value has been cut.
			attribute.Value = XmlEncoder.Decode(getUpto('"'), true);
			readExpecting('"', "Expecting double quote (\") after attribute " + attribute.Name + ", in line " + lineNo);

			return attribute;
		}

		/// <summary>
		/// Text is kept untrimmed and only up to the first '&lt;', so whitespace before the first
		/// child lands in Text. After a child only whitespace may come before the next tag. An
		/// element closed by "/>" has neither.
		/// </summary>
		private void parseContentAndEndTag(Node node)
		{
			if (node.EmptyElement) return;
			// Decoding comes after the cut at '<', so an encoded &lt; in the text stays part of
			// the text.
			node.Text = XmlEncoder.Decode(getUpto('<'), false);

			while (true)
			{
				skipWhitespace();

				assertNotFinished();

				readExpecting('<', "Expecting '<', in line " + lineNo);

				assertNotFinished();

				// After '<', an identifier character starts a child. Anything else ends the loop
				// and must be the '/' of this node's end tag.
				if (!isIdentifierChar())
				{
					break;
				}

				Node child = this.parseStartTag(true);

				parseContentAndEndTag(child);

				node.Children.Add(child);
			}

			if (isSlash())
			{
				string nodeName = parseEndTag(true);
				if (nodeName != node.Name)
				{
					throw new Exception("Expecting \"" + node.Name + "\" in closing tag, in line " + lineNo);
				}
			}
			else
			{
				throw new Exception("Expecting identifier or '/' after '<', in line " + lineNo);
			}
		}

		private string parseEndTag(bool haveReadTheOpeningAngleBracket)
		{
			if (!haveReadTheOpeningAngleBracket)
			{
				readExpecting('<', "Expected '<'");
			}

			readExpecting('/', "Expected '/'");

			if (isIdentifierChar())
			{
				string identifier = getIdentifier();

				readExpecting('>', "Expected '>'");

				return identifier;
			}
			else
			{
				throw new Exception("Expecting identifier after '/', in line " + lineNo);
			}
		}

		private void assertNotFinished()
		{
			if (reader.EndOfStream)
			{
				throw new Exception("Premature end of stream, in line " + lineNo);
			}
		}

		private void readExpecting(char c, string message)
		{
			// Read returns -1 at end of stream; checking first reports that case as a premature
			// end rather than as a wrong character.
			assertNotFinished();
			if ((char)reader.Read() != c)
			{
				throw new Exception(message + ", in line " + lineNo);
			}
		}

		/// <summary>
		/// Right after a '&lt;': skips a declaration such as the "&lt;?xml ...?&gt;" line the
		/// server writes first, and says whether there was one.
		/// </summary>
		private bool skipDeclaration()
		{
			if (reader.Peek() != '?') return false;
			getUpto('>');
			// getUpto stops before '>', so this Read consumes it.
			reader.Read();
			return true;
		}

		private bool isTagStart()
		{
			return reader.Peek() == '<';
		}

		private bool isSlash()
		{
			return reader.Peek() == '/';
		}

		private bool isTagEnd(ref bool emptyElement)
		{
			if (reader.Peek() == '>')
			{
				emptyElement = false;
				return true;
			}
			else if (reader.Peek() == '/')
			{
				reader.Read();
				emptyElement = true;
				// Returns true only for "/>". A '/' followed by anything else returns false with
				// the '/' already consumed, and parseStartTag then throws.
				return (reader.Peek() == '>');
			}
			else
			{
				return false;
			}
		}

		private bool isIdentifierChar()
		{
			// Peek returns -1 at end of stream, which casts to U+FFFF. That is none of the
			// accepted characters, so end of stream counts as "not an identifier".
			char c = (char)reader.Peek();
			return char.IsLetterOrDigit(c) || c == '_' || c == ':' || c == '-';
		}

		private bool isWhitespaceChar()
		{
			return char.IsWhiteSpace((char)reader.Peek());
		}

		private void skipWhitespace()
		{
			while (!reader.EndOfStream && isWhitespaceChar())
			{
				var charRead = reader.Read();
				// Only '\n' advances lineNo, so LF and CRLF files are both counted once per line.
				if (charRead == '\n')
				{
					++lineNo;
				}
			}
		}

		private string getIdentifier()
		{
			StringBuilder sb = new StringBuilder();

			while (!reader.EndOfStream && isIdentifierChar())
			{
				char c = (char)reader.Read();
				sb.Append(c);
			}

			return sb.ToString();
		}

		private string getUpto(char delimiter)
		{
			StringBuilder sb = new StringBuilder();

			while (!reader.EndOfStream && reader.Peek() != delimiter)
			{
				char c = (char)reader.Read();
				if (c == '\n')
				{
					++lineNo;
				}
				sb.Append(c);
			}

			return sb.ToString();
		}

		private StreamReader reader;
		/// <summary>
		/// Starts at 1 and is advanced only in skipWhitespace and getUpto, the readers that consume
		/// text freely.
		/// </summary>
		private int lineNo = 1;
	}

	public class XmlEncoder
	{
		public static string Encode(string s, bool forAttribute)
		{
			// '&' must go first, or the '&' of "&lt;" would be escaped again into "&amp;lt;".
			s = s.Replace("&", "&amp;");
			s = s.Replace("<", "&lt;");
			s = s.Replace(">", "&gt;");
			if (forAttribute)
			{
				s = s.Replace("\"", "&quot;");
			}
			return s;
		}

		public static string Decode(string s, bool fromAttribute)
		{
			// the reverse order is significant.
			if (fromAttribute)
			{
				s = s.Replace("&quot;", "\"");
			}
			s = s.Replace("&lt;", "<");
			s = s.Replace("&gt;", ">");
			// "&amp;" goes last so "&amp;lt;" becomes "&lt;" and not "<".
			s = s.Replace("&amp;", "&");
			return s;
		}
	}

	public class Node
	{
		/// <summary>
		/// Name and Text start as empty strings, not null, so XmlFormatter writes nothing for a
		/// default Node.
		/// </summary>
		public Node() : this(string.Empty, string.Empty)
		{
		}

		public Node(string name) : this(name, string.Empty)
		{
		}

		public Node(string name, string text)
		{
			Name = name;
			Text = text;
		}

		public AttributesList Attributes
		{
			get { return attributes; }
		}

		public NodesList Children
		{
			get { return children; }
		}

		public string GetAttribute(string name, string defaultValue)
		{
			Attribute attribute = attributes.FindByName(name);
			if (attribute != null)
			{
				return attribute.Value;
			}
			else
			{
				return defaultValue;
			}
		}

		public void SetAttribute(string name, string value)
		{
			Attribute attribute = attributes.FindByName(name);
			if (attribute != null)
			{
				attribute.Value = value;
			}
			else
			{
				attributes.Add(new Attribute(name, value));
			}
		}

		public bool ContainsAttribute(string name)
		{
			Attribute attribute = attributes.FindByName(name);
			return (attribute != null);
		}

		public void DeleteAttribute(string name)
		{
			Attribute attribute = attributes.FindByName(name);
			// For an absent name, null is passed to List.Remove, which finds nothing and leaves
			// the list unchanged.
			attributes.Remove(attribute);
		}

		public string GetChildText(string name, string defaultValue)
		{
			Node child = Children.FindByName(name);
			if (child == null)
			{
				return defaultValue;
			}
			else
			{
				// Only the first child whose name matches, ignoring case, is consulted.
				return child.Text;
			}
		}

		/// <summary>
		/// Gives a one-line summary such as "&lt;item, 2 attributes, 3 children /&gt;", not XML.
		/// </summary>
		public override string ToString()
		{
			string s = "<" + Name;
			if (attributes.Count > 0)
			{
				s += ", " + attributes.Count + " attributes";
			}
			if (children.Count > 0)
			{
				s += ", " + children.Count + " children";
			}
			s += " />";
			return s;
		}

		/// <summary>
		/// Unlike XmlFormatter, this writes values and text without escaping and adds no trailing
		/// newline; the parser calls it for debug logging.
		/// </summary>
		public string ToDebugXmlString(int indentation)
		{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < indentation; ++i)
			{
				sb.Append("\t");
			}

			sb.Append("<");
			sb.Append(Name);

			foreach (Attribute attribute in Attributes)
			{
				sb.Append(" ");
				sb.Append(attribute.Name);
				sb.Append("=\"");
				sb.Append(attribute.Value);
				sb.Append("\"");
			}

			if (EmptyElement)
			{
				sb.Append(" />");
				return sb.ToString();
			}

			sb.Append(">");

			if (Text != null && Text.Length > 0)
			{
				sb.Append(Text);
			}

			if (Children.Count == 0)
			{
				sb.Append("</" + Name + ">");
				return sb.ToString();
			}

			sb.Append("\r\n");

			foreach (Node child in Children)
			{
				sb.Append(child.ToDebugXmlString(indentation + 1));
				sb.Append("\r\n");
			}

			for (int i = 0; i < indentation; ++i)
			{
				sb.Append("\t");
			}

			sb.Append("</" + Name + ">");

			return sb.ToString();
		}

		public string Name;
		public string Text;
		public bool EmptyElement;

		private AttributesList attributes = new AttributesList();
		private NodesList children = new NodesList();
	}

	public class NodesList : List<Node>
	{
		public Node FindByName(string name)
		{
			name = name.ToLower();

			for (int i = 0; i < Count; ++i)
			{
				if (this[i].Name.ToLower() == name)
				{
					return this[i];
				}
			}

			return null;
		}
	}

}
