/*
 * Holds one items-panel page (a caption, a button color and an ordered button list) and moves it
 * to and from XML. ToXml writes the caption and color as attributes on a node the caller has
 * already created, and nests one button element per button under a buttons child. FromXml reads
 * that same shape back and lets ConfigItemButton fill each button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using Retail.UiLib;

namespace Retail.AppModel {
    class ConfigItemsPage {
        public string Caption { get; set; }

        public ButtonColorClass Color { get; set; }

        protected List<ConfigItemButton> buttons;
        /// <summary>
        /// Returns the live list, so callers that add or remove buttons here change the page
        /// itself.
        /// </summary>
        public IList<ConfigItemButton> Buttons {
            get { return (buttons); }
        }

        public ConfigItemsPage() {
            this.Caption = string.Empty;
            this.Color = ButtonColorClass.DarkGray;
            buttons = new List<ConfigItemButton>();
        }

        public void ToXml(XmlDocument doc, XmlNode node) {
            XmlAttribute caption = doc.CreateAttribute("caption");
            XmlAttribute color = doc.CreateAttribute("color");
            caption.Value = this.Caption;
            color.Value = this.Color.ToString();
            node.Attributes.Append(caption);
            node.Attributes.Append(color);
            XmlNode xmlButtons = doc.CreateElement("buttons");
            node.AppendChild(xmlButtons);
            foreach (ConfigItemButton button in this.Buttons) {
                XmlNode xmlButton = doc.CreateElement("button");
                button.ToXml(doc, xmlButton);
                xmlButtons.AppendChild(xmlButton);
            }
        }


        /// <summary>
        /// Expects a caption attribute, a color attribute and a buttons child element. If any of
        /// them is missing, the lookup yields null and the dereference throws.
        /// </summary>
        public void FromXml(XmlNode node) {
            this.Caption = node.Attributes["caption"].Value;
            var colorFound = ButtonColorClass.LightGray;
            // The generic TryParse matches names case-sensitively, which fits the ToString output
            // that ToXml writes.
            Enum.TryParse<ButtonColorClass>(node.Attributes["color"].Value, out colorFound);
            this.Color = colorFound;
            // The list is cleared first, so loading replaces the buttons instead of adding to any
            // already present.
            this.Buttons.Clear();
            foreach (XmlNode xmlChild in node.SelectSingleNode("buttons").ChildNodes) {
                ConfigItemButton newButton = new ConfigItemButton();
                newButton.FromXml(xmlChild);
                this.Buttons.Add(newButton);
            }
        }

    }
}
