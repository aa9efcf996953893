/*
 * Turns an object graph into an XElement tree by reflection: each public property without index
 * parameters becomes a child element named after the property. Simple values become element
 * content, arrays go through GetArrayElement, and other objects recurse through ToXml, so ToXml
 * and GetArrayElement call each other for arrays of objects. Properties whose element comes out
 * null are left out of the result.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;


namespace commonUtils
{
	public static class DynamicHelper
	{
		private static readonly Type[] _writeTypes = new[] {
			typeof(string),
			typeof(DateTime),
			typeof(Enum),
			typeof(decimal),
			typeof(Guid) };

		/// <summary>
		/// Contains compares exact types, so a concrete enum type does not match typeof(Enum) and
		/// is recognised through IsEnum instead.
		/// </summary>
		public static bool IsSimpleType(this Type type)
		{
			return type.IsPrimitive || type.IsEnum || _writeTypes.Contains(type);
		}

		public static XElement ToXml(this object input)
		{
			return ToXml(input, null);
		}

		public static XElement ToXml(this object input, string element)
		{
			if (input == null)
				return null;

			// Without a name the root is called "object"; EncodeName escapes characters not
			// allowed in XML names, e.g. a space becomes _x0020_.
			if (string.IsNullOrEmpty(element))
				element = "object";
			element = XmlConvert.EncodeName(element);
			XElement root = new XElement(element);

			if (input != null)
			{
				// A null array or a null complex value yields null and is filtered out below,
				// while a null simple value still yields an empty element.
				var items = from prop in input.GetType().GetProperties()
							where prop.GetIndexParameters().Length == 0
							let info = new { prop, name = XmlConvert.EncodeName(prop.Name) }
							let val = new { info, val = info.prop.PropertyType.IsArray ? "array" : info.prop.GetValue(input, null) }
							let member = new
								{
									val,
									value = val.info.prop.PropertyType.IsArray
										 ? GetArrayElement(val.info.prop, (Array) val.info.prop.GetValue(input, null))
										 : val.info.prop.PropertyType.IsSimpleType()
											? new XElement(val.info.name, val.val)
											: ToXml(val.val, val.info.name)
								}
							where member.value != null
							select member.value;
				root.Add(items);
			}

			return root;
		}


		private static XElement GetArrayElement(PropertyInfo info, Array input)
		{
			if (input == null)
				return null;
			string name = XmlConvert.EncodeName(info.Name);
			XElement root = new XElement(name);

			// Only the first dimension is walked; each simple item becomes a child named after the
			// property plus "Child", e.g. Tags gives TagsChild, and each complex item becomes an
			// "object" element.
			int count = input.GetLength(0);
			for (int i = 0; i < count; i++)
			{
				var element = input.GetValue(i);
				// A null array element becomes an empty child element.
				XElement member = element == null || element.GetType().IsSimpleType()
					? new XElement(name + "Child", element)
					: ToXml(element);
				root.Add(member);
			}

			return root;
		}

	}
}
