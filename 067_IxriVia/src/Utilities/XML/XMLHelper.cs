/*
 * Looks up child XML nodes by name, or by name plus an attribute value, and returns the first
 * match or null.
 */
using System.Xml;

namespace IxriVia.Utilities.XML
{
    public static class XMLHelper
    {
        public static XmlNode FindNode(XmlNode parentNode, string nodeName)
        {
            foreach (XmlNode n in parentNode.ChildNodes)
            {
                if (n.Name == nodeName) return n;
            }
            return null;
        }

        public static XmlNode FindNodeWithAttr(XmlNode parentNode, string nodeName, string attrName, string attrValue)
        {
            foreach (XmlNode n in parentNode.ChildNodes)
            {
                if (n.Name == nodeName)
                {
                    // The Attributes indexer yields null when the attribute is absent, and the
                    // null check covers that case.
                    XmlAttribute attr = n.Attributes[attrName];
                    if (attr!=null && attr.Value == attrValue) return n;
                }
            }
            return null;
        }

        public static XmlNode SelectOrFindNode(XmlNode parentNode, string nodeName)
        {
            // nodeName is first evaluated as an XPath expression relative to parentNode. Only if
            // that finds nothing does the method fall back to a plain scan of child names.
            XmlNode n = parentNode.SelectSingleNode(nodeName);
            if (n == null) n = FindNode(parentNode, nodeName);
            return n;
        }

    }
}
