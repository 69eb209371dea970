using System.Collections.Generic;

namespace EvriRio.XML
{
	/// <summary>
	/// One name="value" pair of a Node. The value is kept decoded; XmlFormatter encodes it on
	/// output.
	/// </summary>
	public class Attribute
	{
		public Attribute() : this(string.Empty, string.Empty)
		{
		}

		public Attribute(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name;
		public string Value;
	}

	/// <summary>
	/// Called by XmlParser.ParseByChunk for every element it was asked for, read whole, with the
	/// stack of its open ancestors (the nearest on top).
	/// </summary>
	public delegate void XmlParserNodeFoundEventHandler(Node node, Stack<Node> nodesStack);
}
