using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace vi
{
	static class SettingsParser
	{
		public static KeyValuePair<string, string>[] ParseSettings(string text)
		{
			// replace comes like this: <name=value/>, replace it with <name nv_val="value"/>
			// example comes: <Detector.XRes=320/>, converts to: <Detector.XRes nv_val="320"/>
			var newText = text;
			// Matches a self-closing tag written as name=value; the value is either an optionally
			// negative integer or any run of non-quote characters, with optional surrounding
			// quotes. An unquoted run ends at the first tag end, a quoted one at its closing quote.
			var regex = new Regex(@"<\s*(\S+?)\s*=\s*""?(-?\d+|(?<="")[^""]*|[^""]*?)""?\s*\/>");
			newText = regex.Replace(newText, m =>
			{
				string tagName = m.Groups[1].Value;
				// Tags whose names cannot be XML element names are dropped entirely, so one bad
				// line never makes LoadXml fail for the whole text.
				if (!IsTagCorrectForServer(tagName))
					return string.Empty;

				// The value is percent-escaped so quotes, ampersands or angle brackets cannot
				// break the attribute; AddAllSettings unescapes it again.
				var escaped = Uri.EscapeDataString(m.Groups[2].Value);
				return "<" + tagName + " nv_val=\"" + escaped + "\"/>";
			});

			// replace comes like this: <[0]  or </[1], replace it with <nv_el nv_id="0", example: <nv_el nv_id="0", </nv_el
			regex = new Regex(@"<(\/?)\[(\d+)\]");
			// Array markers <[0] and </[1] become nv_el elements; the closing form keeps only
			// "</nv_el" because the rest of the tag follows in the source text.
			newText = regex.Replace(newText, m => string.IsNullOrEmpty(m.Groups[1].Value) ? "<nv_el nv_id=\"" + m.Groups[2].Value + "\"" : "</nv_el");

			// A single root element is required by LoadXml, since the settings text has many
			// top-level tags.
			newText = "<" + RootTag + ">\r\n" + newText + "\r\n</" + RootTag + ">";
			return AddAllSettings(newText).ToArray();
		}

		static bool IsTagCorrectForServer(string tagName)
		{
			if (string.IsNullOrEmpty(tagName))
				return false;
			// A bracketed name like [3] is checked by its inner part, so digits are allowed as the
			// first character.
			bool isArrayElement = tagName[0] == '[';
			if (isArrayElement)
			{
				if (tagName.Last() != ']')
					return false;
				tagName = tagName.Substring(1, tagName.Length - 2); // array element
			}

			// The name must start with a letter or underscore (or a digit inside brackets), then contain only letters,
			// digits, '-', '_' or '.', and must not start with "xml" in any case.
			return !((isArrayElement ? !char.IsLetterOrDigit(tagName[0]) : !char.IsLetter(tagName[0])) && tagName[0] != '_' || !tagName.Skip(1).All(ch => char.IsLetterOrDigit(ch) || ch == '-' || ch == '_' || ch == '.') || tagName.StartsWith("xml", StringComparison.OrdinalIgnoreCase));
		}

		const string RootTag = "nv_root";
		const string ArrayElementTag = "nv_el";
		const string ArrayIDTag = "nv_id";
		const string ArrayValueTag = "nv_val";

		static IEnumerable<KeyValuePair<string, string>> AddAllSettings(string allSettings)
		{
			var document = new XmlDocument();
			document.LoadXml(allSettings);

			return AddAllSettings(document.FirstChild.ChildNodes);
		}

		internal static IEnumerable<KeyValuePair<string, string>> AddAllSettings(XmlNodeList nodes)
		{
			// Leaf nodes (fewest children) come first, so plain values are listed before nested
			// groups.
			foreach (var child in nodes.Cast<XmlNode>().OrderBy(n => n.ChildNodes.Count))
			{
				string name = child.Name;

				//array element - new name will be [ID]
				if (child.Attributes != null)
				{
					foreach (var childAttribute in child.Attributes.OfType<XmlAttribute>())
					{
						// An nv_id attribute renames the node to [ID]; for example, nv_el
						// nv_id="2" with child X gives the key "[2].X".
						if (childAttribute.Name == ArrayIDTag) name = '[' + childAttribute.Value + ']';
						else yield return new KeyValuePair<string, string>(name, Uri.UnescapeDataString(childAttribute.Value));
					}
				}
				// Child keys are prefixed with this node's name, so <A><B nv_val="1"/></A> yields
				// "A.B" = "1".
				foreach (var pair in AddAllSettings(child.ChildNodes)) // new name = "name.key"
					yield return new KeyValuePair<string, string>(name + '.' + pair.Key, pair.Value);
			}
		}
	}
}
