using EvriRio.XML;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace EvriRio.DAL
{
    /// <summary>
    /// Manages the persistance and user interfacing of the connections collections
    /// </summary>
    public class ConnectionManager : IObjectFactory
    {
		/// <summary>
		/// The default data file for storing the connections
		/// </summary>
		public static string DefaultFilename
		{
			// The file lives beside the executable, so its location changes with the install
			// folder.
			get { return Application.StartupPath + @"\Connections.xml"; }
		}

		/// <summary>
		/// Loads connections from the specified filename
		/// </summary>
		public static List<ConnectionPoint> LoadConnections(string filename)
		{
			// Create empty list
			List<ConnectionPoint> retVal = new List<ConnectionPoint>();

			// Create list from file
			if (File.Exists(filename))
			{
				// A missing file is not an error and gives an empty list.
				FileStream stream = new FileStream(filename, FileMode.Open);
				XmlParser parser = new XmlParser(stream, Encoding.UTF8);
				NodesList doc = parser.ParseFullDocument();
				stream.Close();

				// Only top-level "connections" elements are read, with names matched ignoring
				// case. Child elements other than "connection" are skipped.
				foreach (Node docNode in doc)
				{
					if (docNode.Name.ToLower() != "connections")
						continue;

					foreach (Node connectionNode in docNode.Children)
					{
						if (connectionNode.Name.ToLower() != "connection")
							continue;

						ConnectionPoint point = new ConnectionPoint();
						point.FromXmlNode(connectionNode);
						retVal.Add(point);
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Stores connections to the specified filename
		/// </summary>
		public static void SaveConnections(List<ConnectionPoint> connections, string filename)
		{
			// Writes the single "connections" root that LoadConnections looks for.
			Node doc = new Node("connections");
			foreach (ConnectionPoint con in connections)
			{
				doc.Children.Add(con.ToXmlNode());
			}
			// Passing false for append replaces the whole file on each save.
			StreamWriter strm = new StreamWriter(filename, false, Encoding.UTF8);
			strm.WriteLine(XmlFormatter.Format(doc));
			strm.Close();
		}



		#region IObjectFactory Members

		/// <summary>
		/// Gives code that only knows IObjectFactory a blank connection point.
		/// </summary>
		public object Create()
		{
			return new ConnectionPoint();
		}

        #endregion
    }
}
