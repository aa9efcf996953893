/*
 * Writes typed values as attributes of one XmlNode, using document to create attributes and child
 * elements. The formats mirror XmlDeserializeHelper: plain ToString or WxH text for the static
 * overloads, invariant-culture TypeConverter text for serialize<T>, semicolon lists for
 * serializeCollection and one child element per item for SerializeCollectionAsChilds. A write that
 * equals the default or produces no items removes the attribute, so a later read falls back to its
 * default.
 */
#region

using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;

#endregion




namespace commonUtils
{
	public class XmlSerializeHelper
	{
		private readonly XmlNode node;
		private readonly XmlDocument document;

		public XmlSerializeHelper(XmlNode node, XmlDocument document)
		{
			// Both node and document are required, since every write goes through them.
			if (node == null)
				throw new ArgumentException("node");
			if (document == null)
				throw new ArgumentException("document");
			this.node = node;
			this.document = document;
		}

		public static void serializeValue(
			TimeSpan value,
			string name, XmlNode node, XmlDocument doc)
		{
			serializeValue(value.ToString(), name, node, doc);
		}

		public static void serializeValue(
			Size value,
			string name, XmlNode node, XmlDocument doc)
		{
			serializeValue(SerializeHelper.Size_ToString(value), name, node, doc);
		}

		public static void serializeValue(
			int value,
			string name, XmlNode node, XmlDocument doc)
		{
			serializeValue(value.ToString(), name, node, doc);
		}

		public static void serializeValue(
			bool value,
			string name, XmlNode node, XmlDocument doc)
		{
			serializeValue(value.ToString(), name, node, doc);
		}

		public static void serializeValue(string value, string name, XmlNode node, XmlDocument doc)
		{
			// Always creates a fresh attribute and appends it, unlike serialize<T>, which updates
			// an existing attribute in place.
			XmlAttribute attribute = doc.CreateAttribute(name);
			attribute.Value = value.ToString();
			node.Attributes.Append(attribute);
		}



		public void serialize(string name, string value)
		{
			XmlAttribute attribute = document.CreateAttribute(name);
			attribute.Value = value;
			node.Attributes.Append(attribute);
		}

		public void serialize<T>(string name, T value, T defaultValue = default(T),
			Action<string, Exception> errorHandler = null)
		{
			// A value equal to defaultValue removes the attribute, matching deserialize<T>, which
			// returns its default when the attribute is missing.
			if (Equals(value, defaultValue))
				node.Attributes.RemoveNamedItem(name);
			else
			{
				var cnv = TypeDescriptor.GetConverter(typeof(T));
				if (cnv != null && cnv.CanConvertTo(typeof(string)))
				{
					string str;
					try
					{
						str = (string)cnv.ConvertTo(null, CultureInfo.InvariantCulture, value, typeof(string));
					}
					catch (Exception ex)
					{
						// On conversion failure the error is reported and any existing attribute
						// is left unchanged.
						if (errorHandler != null)
							errorHandler(name, ex);
						return;
					}

					XmlAttribute attribute = node.Attributes[name];
					if (attribute == null)
					{
						attribute = document.CreateAttribute(name);
						node.Attributes.Append(attribute);
					}

					attribute.Value = str;
				}
			}
		}

		public void serializeCollection<T>(string name, IEnumerable<T> collection, Action<string, Exception> errorHandler = null)
		{
			bool isAllNull = true;
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
			if (converter != null && converter.CanConvertTo(typeof(string)))
			{
				StringBuilder stringBuilder = new StringBuilder();

				foreach (T obj in collection)
				{
					try
					{
						string text = (string)converter.ConvertTo(null, CultureInfo.InvariantCulture, obj, typeof(string));
						// Each item is followed by ';', so [1, 2] gives "1;2;", whose empty tail
						// deserializeCollection drops.
						stringBuilder.Append(text).Append(';');
						isAllNull = false;
					}
					catch (Exception ex)
					{
						if (errorHandler != null)
							errorHandler(name, ex);
						// A failing item stops the whole write, leaving the attribute as it was.
						return;
					}
				}

				XmlAttribute xmlAttribute = node.Attributes[name];
				if (xmlAttribute == null)
				{
					xmlAttribute = document.CreateAttribute(name);
					node.Attributes.Append(xmlAttribute);
				}
				xmlAttribute.Value = stringBuilder.ToString();
			}

			// An empty collection, or a type without a string converter, removes the attribute.
			if (isAllNull)
				node.Attributes.RemoveNamedItem(name);
		}

		public void SerializeCollectionAsChilds<T>(string subNodeName, IEnumerable<T> collection, 
			Action<XmlSerializeHelper, T> serializeAction, Action<string, Exception> errorHandler = null)
		{
			// Old children are collected first and removed after the loop, because ChildNodes is
			// live and removing inside the loop would change the list being enumerated.
			List<XmlNode> toRemove = new List<XmlNode>();
			foreach (XmlNode xn in node.ChildNodes)
			{
				if (xn.Name == subNodeName)
					toRemove.Add(xn);
			}
			toRemove.ForEach(item => node.RemoveChild(item));

			// A null collection only clears the old children; otherwise each item gets its own
			// appended child element and helper, filled by serializeAction.
			if (collection != null)
			{
				foreach (var obj in collection)
				{
					var subNode = document.CreateElement(subNodeName);
					node.AppendChild(subNode);

					var serializeHelper = new XmlSerializeHelper(subNode, document);
					serializeAction.Invoke(serializeHelper, obj);
				}
			}
		}
	}
}
