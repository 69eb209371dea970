/*
 * Describes one configurable item button: its caption, colour, item code with colour, size and 3d
 * dimension values, and whether it uses big letters. ToXml writes these as attributes on a node
 * the caller supplies, and FromXml reads them back from such a node.
 */
using System;
using System.Linq;
using System.Xml;
using Retail.UiLib;

namespace Retail.AppModel
{
    class ConfigItemButton
    {
        /// <summary>
        /// A new button has an empty caption and empty item fields, LightGray colour and normal
        /// letters.
        /// </summary>
        public ConfigItemButton()
        {
            Caption = string.Empty;
            Color = ButtonColorClass.LightGray;
            ItemCode = "";
            ItemDimColor = "";
            ItemDimSize = "";
            ItemDim3d = "";
        }

        public string Caption { get; set; }
        public ButtonColorClass Color { get; set; }
        public string ItemCode { get; set; }
        public string ItemDimColor { get; set; }
        public string ItemDimSize { get; set; }
        public string ItemDim3d { get; set; }
        public bool BigLetters { get; set; }

        /// <summary>
        /// Appends all seven attributes every time, writing BigLetters as "1" or "0". The node must
        /// belong to doc, because the attributes are created by doc.
        /// </summary>
        public void ToXml(XmlDocument doc, XmlNode node)
        {
            XmlAttribute captionAttr = doc.CreateAttribute("caption");
            XmlAttribute colorAttr = doc.CreateAttribute("color");
            XmlAttribute itemCodeAttr = doc.CreateAttribute("item_code");
            XmlAttribute itemDimColor = doc.CreateAttribute("item_dim_color");
            XmlAttribute itemDimSize = doc.CreateAttribute("item_dim_size");
            XmlAttribute itemDim3d = doc.CreateAttribute("item_dim_3d");
            XmlAttribute bigLettersAttr = doc.CreateAttribute("big_letters");

            captionAttr.Value = Caption;
            colorAttr.Value = Color.ToString();
            itemCodeAttr.Value = ItemCode;
            itemDimColor.Value = ItemDimColor;
            itemDimSize.Value = ItemDimSize;
            itemDim3d.Value = ItemDim3d;
            bigLettersAttr.Value = BigLetters ? "1" : "0";

            node.Attributes.Append(captionAttr);
            node.Attributes.Append(colorAttr);
            node.Attributes.Append(itemCodeAttr);
            node.Attributes.Append(itemDimColor);
            node.Attributes.Append(itemDimSize);
            node.Attributes.Append(itemDim3d);
            node.Attributes.Append(bigLettersAttr);
        }

        /// <summary>
        /// caption and color are read directly. The item and dimension attributes fall back to an
        /// empty string when absent, and big_letters is true only when it is exactly "1".
        /// </summary>
        public void FromXml(XmlNode node)
        {
            Caption = node.Attributes["caption"].Value;
            ButtonColorClass cc = ButtonColorClass.LightGray;
            // An unknown colour name gives Blue, the enum's zero value, since a failed TryParse
            // overwrites cc.
            Enum.TryParse<ButtonColorClass>(node.Attributes["color"].Value, out cc);
            Color = cc;
            ItemCode = node.Attributes["item_code"] == null ? string.Empty : node.Attributes["item_code"].Value;
            ItemDimColor = node.Attributes["item_dim_color"] == null ? string.Empty : node.Attributes["item_dim_color"].Value;
            ItemDimSize = node.Attributes["item_dim_size"] == null ? string.Empty : node.Attributes["item_dim_size"].Value;
            ItemDim3d = node.Attributes["item_dim_3d"] == null ? string.Empty : node.Attributes["item_dim_3d"].Value;
            BigLetters = node.Attributes["big_letters"] != null && node.Attributes["big_letters"].Value == "1";
        }
    }
}
