/*
 * Wraps an existing PropertyDescriptor and forwards value access, type and category to it, while
 * keeping its own read-only flag and description that callers may change later. Extra properties
 * read custom attributes from the wrapped descriptor and return defaults when an attribute is
 * absent, so the converters can filter and order properties by them. Setting a value on a
 * descriptor named like "[n]" is routed to the component's indexer. MyArrayPropDesc takes its
 * display name from an arbitrary object.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using commonUtils;

namespace ВидеоКлиент.utils.Convertors
{
    public class MyPropertyDescriptor : PropertyDescriptor, IPropertyDescriptorWithOrder
    {                                

        protected PropertyDescriptor _PropDesc { get; private set; }

        bool readOnly = false;
        string description;

        public БезопасностьСвойстваAttribute Безопасность
        {
            get
            {
                // Without the attribute, a freshly constructed default is returned, so callers
                // never receive null.
                var attr = _PropDesc.Attributes[typeof (БезопасностьСвойстваAttribute)] as БезопасностьСвойстваAttribute;
                if (attr == null)
                {
                    return new БезопасностьСвойстваAttribute();
                }
                return attr;
            }
        }
        public Type ОбъектНастройки
        {
            get
            {
                var attrib = _PropDesc.Attributes[typeof(ОбъектНастройкиAttribute)] as ОбъектНастройкиAttribute;
                return attrib != null ? attrib.Type : null;   
            }
        }

       public int Порядок
        {
            get 
            {
                var orderAttribute = _PropDesc.Attributes[typeof(ПорядокAttribute)] as ПорядокAttribute;
                if ((object)orderAttribute != null)
                {
                    return orderAttribute.Порядок;
                }
                // Int32.MinValue + 1 rather than MinValue, because Math.Abs in MyPropertyComparer
                // would throw OverflowException on Int32.MinValue.
                return Int32.MinValue + 1;
            }
        }

        public bool ReadOnly
        {
            // Starts as the wrapped descriptor's IsReadOnly; Filter and PolicyChecker only ever
            // set it to true.
            get { return readOnly; }
            set { readOnly = value; }
        }

        public bool Browsable
        {
            get
            {
                // Visible only when the wrapped descriptor has a DisplayNameAttribute with
                // non-empty text. BrowsableAttribute is not consulted, so a property with no
                // display name is dropped by Filter.
                var Browsable = _PropDesc.Attributes[typeof (System.ComponentModel.DisplayNameAttribute)] as System.ComponentModel.DisplayNameAttribute;
                return Browsable!=null && !string.IsNullOrEmpty(Browsable.DisplayName);
            }
        }

        public bool МультиНастройка
        {
            get
            {
                var аттрибут = _PropDesc.Attributes[typeof (МультиНастройкаAttribute)];
                if (аттрибут != null)
                {
                    return ((МультиНастройкаAttribute) аттрибут).МультиНастройка;
                }
                // Defaults to true, so a property without the attribute stays listed when several
                // objects are edited at once.
                return true;
            }
        }

        public MyPropertyDescriptor(PropertyDescriptor propDesc)
            : base(propDesc)
        { 
            _PropDesc = propDesc;
            // The read-only flag and description are copied once here. Later changes go to the
            // local fields and never reach the wrapped descriptor.
            readOnly = _PropDesc.IsReadOnly;
            description = _PropDesc.Description;
        }

        public MyPropertyDescriptor(PropertyDescriptor propDesc, Attribute[] attributes)
            : base(propDesc, attributes)
        {
            _PropDesc = propDesc;
            readOnly = _PropDesc.IsReadOnly;
            description = _PropDesc.Description;
        }

        public override string Category
        {
            get
            {
                return _PropDesc.Category;
            }
        }

        public override string DisplayName
        {
            get
            {
                // Falls back to the member name only when no DisplayNameAttribute exists; an empty
                // display name is returned unchanged.
                var da = _PropDesc.Attributes[typeof(System.ComponentModel.DisplayNameAttribute)] as System.ComponentModel.DisplayNameAttribute;
                if (da != null)
                    return da.DisplayName;

                return _PropDesc.Name;
            }
        }

        public override string Description
        {
            get
            {
                return description;
            }
        }

        /// <summary>
        /// Replaces the text that Description returns, for this wrapper only.
        /// </summary>
        public void setDescription(string value)
        {
            description = value;
        }

        public override Type ComponentType
        {
            get
            {
                return _PropDesc.ComponentType;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return readOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return _PropDesc.PropertyType;
            }
        }

        public override bool CanResetValue(object component)
        {
            return _PropDesc.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            return _PropDesc.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            _PropDesc.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            string name = _PropDesc.Name;
            // A bracketed name marks an element of an indexed collection: "[3]" yields index 3,
            // which is passed with the value to the component type's set_Item indexer setter.
            // Parse or invocation failures are caught and discarded, so the element keeps its
            // value.
            if (name.StartsWith("[") && name.EndsWith("]"))
            {
                try
                {
                    int index = int.Parse(name.Substring(1, name.Length - 2));
                    _PropDesc.ComponentType.InvokeMember("set_Item", BindingFlags.InvokeMethod |
                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public,
                        null, component, new object[] { index, value });
                }
                catch { }
            }
            else
            {
                try
                {
                    // Exceptions from the wrapped setter are caught and dropped in the same way.
                    _PropDesc.SetValue(component, value);
                }
                catch (Exception)
                {
                }
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _PropDesc.ShouldSerializeValue(component);
        }
    }


    /// <summary>
    /// DisplayName is the ToString() of the given object, or empty when it is null. Browsable still
    /// depends on the wrapped descriptor's DisplayNameAttribute, not on this caption.
    /// </summary>
    public class MyArrayPropDesc : MyPropertyDescriptor
    {
        object _obj;
        public MyArrayPropDesc(PropertyDescriptor PropDesc, object obj) : base(PropDesc)
        {
            _obj = obj;
        }

        public override string DisplayName
        {
            get
            {
                return _obj == null ? string.Empty : _obj.ToString();
            }
        }
    }
}
