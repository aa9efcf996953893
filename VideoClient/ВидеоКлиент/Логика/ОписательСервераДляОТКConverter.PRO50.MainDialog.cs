/*
 * Builds the property list the grid shows for ОписательСервераДляОТК. It starts from the
 * describer's own reflected properties and drops those that do not apply to the server's version.
 * Properties whose names match a property of the server are relabelled with that server property's
 * display name, description and converter. Their Порядок is kept, and they are placed in the
 * server category. The rest are kept if browsable. The list is then sorted with MyPropertyComparer
 * and returned as a new collection.
 */
using CommonControls;
using commonUtils;
using ListViewEx;
using MyMenu;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;

namespace ВидеоКлиент.Логика
{
    public class ОписательСервераДляОТКConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            // value must be the describer (the grid's object), otherwise the cast or dereference
            // fails; the root row's context holds no instance under Mono's grid.
            var сервер = ((ОписательСервераДляОТК)value).Сервер;
            // On servers that are not PRO/HL, the I-frame and B-frame properties are hidden. On
            // PRO/HL servers, the motion and alarm resolution properties are hidden instead.
            var isPROorHL = сервер.Версия.IsPROorHL;
            // The server's own converter is given a context that wraps the server, so it can build
            // its descriptors for that instance.
            var typeDescriptorContext = new TypeDescriptorContext(сервер, (System.ComponentModel.PropertyDescriptor)null, context);
            var serverDescriptors = System.ComponentModel.TypeDescriptor.GetConverter(сервер).GetProperties(typeDescriptorContext, сервер);

            System.ComponentModel.PropertyDescriptorCollection otkProperties = base.GetProperties(context, value, attributes);
            List<MyPropertyDescriptor> properties = new List<MyPropertyDescriptor>();

            foreach (System.ComponentModel.PropertyDescriptor item in otkProperties)
            {
                if (!(isPROorHL) && (item.Name == ОписательСервераДляОТК.ОпорныеКадры_PropertyName || item.Name == ОписательСервераДляОТК.ЧислоВкадров_PropertyName))
                    continue;
                if ((isPROorHL) && (item.Name == ОписательСервераДляОТК.РазрешениеДвижение_PropertyName || item.Name == ОписательСервераДляОТК.РазрешениеТревога_PropertyName))
                    continue;

                bool added = false;
                // Each server descriptor is cast to MyPropertyDescriptor, so a descriptor of
                // another type would throw here. Only the first name match is used.
                foreach (MyPropertyDescriptor descriptor in serverDescriptors)
                {
                    if (descriptor.Name == item.Name)
                    {
                        properties.Add(createPropertyDescriptorСАтрибутамиССервера(descriptor, item));
                        added = true;
                        break;
                    }
                }
                // Properties without a server counterpart are wrapped unchanged, and those marked
                // non-browsable are dropped.
                if (!added)
                {
                    var tmp = new MyPropertyDescriptor(item);
                    if (tmp.Browsable) properties.Add(tmp);
                }
            }

            properties.Sort(new MyPropertyComparer());

            var newCollection = new System.ComponentModel.PropertyDescriptorCollection(null);
            foreach (var item in properties)
                newCollection.Add(item);
            return newCollection;
        }
        /// <summary>
        /// The new descriptor still belongs to the describer's type and uses the describer's
        /// property name and type. Reads and writes therefore still go through the describer's
        /// pass-through property; only the label, description, category and converter come from the
        /// server.
        /// </summary>
        private static MyPropertyDescriptor createPropertyDescriptorСАтрибутамиССервера(MyPropertyDescriptor свойствоСервера, System.ComponentModel.PropertyDescriptor свойствоОписателя)
        {
            var attrs = new System.Attribute[]
            {
                new System.ComponentModel.DisplayNameAttribute(свойствоСервера.DisplayName),
                new System.ComponentModel.DescriptionAttribute(свойствоСервера.Description),
                new System.ComponentModel.CategoryAttribute(ОписательСервераДляОТК.Сервер_Category),
                (ПорядокAttribute)свойствоОписателя.Attributes[typeof(ПорядокAttribute)],
                new System.ComponentModel.TypeConverterAttribute(свойствоСервера.Converter.GetType()),
            };
            return new MyPropertyDescriptor(System.ComponentModel.TypeDescriptor.CreateProperty(typeof(ОписательСервераДляОТК), свойствоОписателя.Name, свойствоОписателя.PropertyType, attrs));
        }
    }
}
