/*
 * Reads typed values from the attributes of one XmlNode. The static deserializeValue overloads and
 * the instance deserialize methods fall back to a default when the attribute is missing or
 * unparsable, while deserializeInt, deserializeBool, deserializeString and deserializeEnum throw
 * when it is missing and let parse errors through. ConvertFromString is the general string-to-T
 * path behind deserialize<T>. List values are read from one semicolon-separated attribute or from
 * child nodes, each child handled by a fresh helper, matching the formats XmlSerializeHelper
 * writes.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;



namespace commonUtils
{
	public class XmlDeserializeHelper
	{
		private readonly XmlNode node;

		public XmlDeserializeHelper(XmlNode node)
		{
			this.node = node;
		}

		public static string deserializeValue(
			string defaultValue,
			string name, XmlNode node)
		{
			// Returns the raw attribute text as it is, even when empty.
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute != null)
				return xmlAttribute.Value;
			return defaultValue;
		}

		public static bool deserializeValue(
			bool defaultValue,
			string name, XmlNode node)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute != null)
			{
				// Parse failures are swallowed so the default is returned; these static parsers
				// use the current culture, unlike the invariant culture of deserialize<T>.
				try { return bool.Parse(xmlAttribute.Value); }
				catch { }
			}

			return defaultValue;
		}

		public static int deserializeValue(
			int defaultValue,
			string name, XmlNode node)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute != null)
			{
				try { return int.Parse(xmlAttribute.Value); }
				catch { }
			}

			return defaultValue;
		}



		public static Size deserializeValue(
			Size defaultValue,
			string name, XmlNode node)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute != null)
			{
				// Expects width x height, e.g. 640x480, the form XmlSerializeHelper writes for a
				// Size.
				try { return SerializeHelper.Size_Parse(xmlAttribute.Value); }
				catch { }
			}

			return defaultValue;
		}


		public static TimeSpan deserializeValue(
			TimeSpan defaultValue,
			string name, XmlNode node)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute != null)
			{
				// Accepts text such as 01:30:00, the form TimeSpan.ToString writes.
				try { return TimeSpan.Parse(xmlAttribute.Value); }
				catch { }
			}

			return defaultValue;
		}


		public object deserializeEnum(
			string name,
			Type enumType)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				throw new Exception("Отсутствует поле \"" + name + "\"");
			// Enum.Parse is case-sensitive and throws on an unknown name.
			return Enum.Parse(enumType, xmlAttribute.Value);
		}

		public int deserializeInt(string name)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				throw new Exception("Отсутствует поле \"" + name + "\"");
			return int.Parse(xmlAttribute.Value);
		}

		public bool deserializeBool(string name)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				throw new Exception("Отсутствует поле \"" + name + "\"");
			return bool.Parse(xmlAttribute.Value);
		}

		public string deserializeString(string name)
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				throw new Exception("Отсутствует поле \"" + name + "\"");
			return xmlAttribute.Value;
		}


		public T deserialize<T>(
			string name, T defaultValue = default(T), Action<string, Exception> errorHandler = null)
		{
			// A missing attribute, a failed conversion and a thrown conversion all give
			// defaultValue; only the thrown case is reported to errorHandler, with the attribute
			// name.
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				return defaultValue;
			string inputString = xmlAttribute.Value;
			try
			{
				T x;
				return ConvertFromString<T>(inputString, out x) ? x : defaultValue;
			}
			catch (Exception ex)
			{
				if (errorHandler != null)
					errorHandler(name, ex);
			}

			return defaultValue;
		}

		public static bool ConvertFromString<T>(string value, out T result)
		{
			Type t = typeof(T);

			// Attempts in order: string as is, Nullable unwrapped to its underlying type,
			// TypeConverter with invariant culture, a constructor taking a string, then a public
			// static TryParse(string, out T); false means none applied.
			if (t == typeof(string))
			{
				result = (T)Convert.ChangeType(value, t);
				return true;
			}

			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				// An empty value for a Nullable type gives false, so deserialize<T> returns its
				// defaultValue.
				if (String.IsNullOrEmpty(value))
				{
					result = default(T);
					return false;
				}

				t = new NullableConverter(t).UnderlyingType;
			}

			TypeConverter cnv = TypeDescriptor.GetConverter(t);

			if (cnv.CanConvertFrom(typeof(string)))
			{
				result = (T)cnv.ConvertFrom(null, CultureInfo.InvariantCulture, value);
				return true;
			}


			ConstructorInfo c = t.GetConstructor(new[] { typeof(string) });
			if (c != null)
			{
				result = (T)c.Invoke(new object[] { value });
				return true;
			}


			Type[] paramType = { typeof(string), t.MakeByRefType() };
			MethodInfo m = t.GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, null, CallingConventions.Any, paramType, null);
			if (m != null)
			{
				// After Invoke the out argument is read back from ps[1].
				object[] ps = { value, null };
				if ((bool)m.Invoke(null, ps))
				{
					result = (T)ps[1];
					return true;
				}
			}

			result = default(T);
			return false;
		}




		public T? deserializeNullable<T>(
			string name,
			Action<string, Exception> errorHandler = null)
			where T : struct
		{
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				return null;
			// A missing attribute, a type without a string converter or a failed conversion all
			// give null.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
			if (converter != null && converter.CanConvertFrom(typeof(string)))
				try
				{
					return new T?((T)converter.ConvertFrom(null, CultureInfo.InvariantCulture, xmlAttribute.Value));
				}
				catch (Exception ex)
				{
					if (errorHandler != null)
						errorHandler(name, ex);
				}
			return null;
		}

		public ICollection<T> deserializeCollection<T>(string name, Action<string, Exception> errorHandler = null)
		{
			List<T> items = new List<T>();
			XmlAttribute xmlAttribute = node.Attributes[name];
			if (xmlAttribute == null)
				return items;
			// Each entry of the semicolon list is converted alone; a bad entry is reported as
			// "entry in name" and skipped, e.g. "1;x;3" read as int gives [1, 3].
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
			if (converter != null && converter.CanConvertFrom(typeof(string)))
				foreach (string str in split(xmlAttribute.Value, ';', StringSplitOptions.RemoveEmptyEntries))
					try
					{
						items.Add((T)converter.ConvertFrom(null, CultureInfo.InvariantCulture, str));
					}
					catch (Exception ex)
					{
						if (errorHandler != null)
							errorHandler(str + " in " + name, ex);
					}
			return items;
		}


		public ICollection<T> DeserializeCollectionFromChilds<T>(string subNodeName,
			Func<XmlDeserializeHelper, T> deserializeFunc, Action<string, Exception> errorHandler = null)
		{
			List<T> res = new List<T>();
			// Only direct children whose Name equals subNodeName are read, in document order.
			foreach (XmlNode xn in node.ChildNodes)
			{
				if (xn.Name != subNodeName)
					continue;

				var deserializeHelper = new XmlDeserializeHelper(xn);
				var record = deserializeFunc(deserializeHelper);
				res.Add(record);
			}

			return res;
		}





		/// <summary>
		/// Splits on one character; trace "a;;b": "a" is yielded, the empty middle entry is dropped
		/// under RemoveEmptyEntries, and "b" comes from the tail after the loop.
		/// </summary>
		private static IEnumerable<string> split(string s, char delemiter, StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries)
		{
			int start = 0;
			int length = 0;

			foreach (char c in s)
			{
				if (c == delemiter)
				{
					if (length > 0 || options != StringSplitOptions.RemoveEmptyEntries)
						yield return s.Substring(start, length);

					start += length + 1;
					length = 0;
				}
				else
					length++;
			}

			if (length > 0 || options != StringSplitOptions.RemoveEmptyEntries)
				yield return s.Substring(start, length);
		}

		public static XmlNode SkipComments(XmlDocument doc, bool throwException = true)
		{
			// Returns the first child of the document that is not a comment, which can also be the
			// XML declaration or another non-element node.
			foreach (XmlNode xn in doc.ChildNodes)
			{
				if (xn.NodeType != XmlNodeType.Comment)
				{
					return xn;
				}
			}

			if (throwException)
				throw new Exception("Документ содержит только комментарии");
			return null;
		}


		public bool Exist(string name)
		{
			// True whenever the attribute is present, whatever its value.
			return node.Attributes[name] != null;
		}
	}
}
