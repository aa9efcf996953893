/*
 * Static helpers that build and read XmlDocument trees, mostly in a find-or-create style: a child
 * element or attribute is looked up and, if it is absent, created through the given document and
 * appended. The setters build on these finders and store value.ToString(), so a null value throws.
 * The class is abstract and holds only static members.
 */
using System;
using System.Xml;


namespace Alrelin.AppFramework.Core.XML
{
    public abstract class XMLHelper
    {
        public const char   AttributeInternalDelimiter = ';';

        public static XmlNode FindOrMakeNode(XmlDocument doc, XmlNode parent, string childName)
        {
            // childName is evaluated as an XPath expression relative to parent, and only the first
            // match is used; a newly created element goes after parent's existing children.
            XmlNode node = parent.SelectSingleNode(childName);
            if (node == null)
            {
                node = doc.CreateElement(childName);
                parent.AppendChild(node);
            }

            return node;
        }

        public static void SetChildValue(XmlDocument doc, XmlNode parent, string childName, object value)
        {
            XmlNode node = FindOrMakeNode(doc, parent, childName);
            // Replacing InnerText removes any child nodes the element already had.
            node.InnerText = value.ToString();
        }

        public static XmlAttribute FindOrMakeAttribute(XmlDocument doc, XmlNode node, string attrName) 
        {
            XmlAttribute    attr = node.Attributes[attrName];
            if(attr == null)
            {
                attr = doc.CreateAttribute(attrName);
                node.Attributes.Append(attr);
            }

            return attr;
        }

        /// <summary>
        /// Unlike FindOrMakeAttribute, it never creates anything and returns null when the
        /// attribute is absent; doc is not used.
        /// </summary>
        public static XmlAttribute FindAttribute(XmlDocument doc, XmlNode node, string attrName) 
        {
            XmlAttribute    attr = node.Attributes[attrName];

            return attr;
        }

        public static XmlNode MakeNode(XmlDocument doc, XmlNode parent, string nodeName)
        {
            XmlNode node = doc.CreateElement(nodeName);
            parent.AppendChild(node);

            return node;
        }

        public static void SetAttributeValue(XmlDocument doc, XmlNode parent, string attributeName, object value)
        {
            XmlAttribute    attr = FindOrMakeAttribute(doc, parent, attributeName);
            attr.Value = value.ToString();
        }


        public static XmlNode FindNodeByNameAttrValue(XmlNode parentNode, string nodeName, string attrName, string attrValue)
        {
            XmlNode result; 
            if(parentNode == null)
                return null;

            // Only the first node matching nodeName is tested, and the attribute comparison is
            // case-sensitive; a missing attribute or a different value gives null.
            result = parentNode.SelectSingleNode(nodeName);
            if(result != null)
            {
                XmlAttribute    attr = result.Attributes[attrName];
                if(attr == null || !attrValue.Equals(attr.Value))
                    result = null;
            }

            return result;
        }

        /// <summary>
        /// Looks only under the document's root element and returns null, not an empty list, when
        /// the node is absent.
        /// </summary>
        public static XmlNodeList GetRootNodeList(XmlDocument doc, string rootNodeName)
        {
            XmlNode rootNode = doc.DocumentElement.SelectSingleNode(rootNodeName);
            if(rootNode != null) 
                return rootNode.ChildNodes;

            return null;
        }
    }
}
