/*
 * Builds the property list that a property grid shows for an object. Descriptors from the base
 * converter are merged with those from a PropertiesManager service, then wrapped or transformed,
 * filtered by visibility, multi-edit flags and access rights, extended with the object's own
 * additional properties, and sorted. PolicyChecker reads the edited object's rights once at
 * construction and classifies each descriptor as invisible, read-only or editable.
 * СложныйОбъектConverter reuses GetPropertiesBase, so both converters apply the same rules.
 */
using System.ComponentModel;
using MyPropertyDescriptor=ВидеоКлиент.utils.Convertors.MyPropertyDescriptor;
using System;
using System.Collections.Generic;
using System.Linq;
using ВидеоКлиент.UI;
using ВидеоКлиент.Imp;
using commonUtils;

namespace ВидеоКлиент.utils.Convertors
{
    // кроме того, что разворачивает свойства, прячет свойства в зависимости от прав, которые переданы
    // в ВПроводнике
    public class ПростойОбъектConverter : TypeConverter
    {
        public static PropertyDescriptorCollection GetPropertiesBase(ITypeDescriptorContext context,
                                                                     IEnumerable<PropertyDescriptor> baseCollection,
                                                                     object value)
        {
            // context must not be null because GetService is called on it directly. Without the
            // service, only the base descriptors are used.
            var propertiesManager = context.GetService(typeof (PropertiesManager)) as PropertiesManager;

            if (propertiesManager != null)
            {
                baseCollection = baseCollection.Concat(
                    propertiesManager.GetProperties(context, value));
            }

            // Transform may replace a descriptor; when the service is absent or Transform returns
            // null, the descriptor is wrapped in a plain MyPropertyDescriptor. The Select is lazy
            // and is enumerated once, inside Filter.
            var propertyDescriptorWithOrders =
                baseCollection.Select(
                    pd => propertiesManager?.Transform(pd, context, value) ??
                        new MyPropertyDescriptor(pd)
                        );
            
            // context.Instance is an array when the grid edits several objects at once, and that
            // turns on the МультиНастройка filter.
            var filtered = Filter(value, propertyDescriptorWithOrders, context.Instance is Array);
            var данныеAttributes = value as IОбъектСДополнительнымиСвойствами;
            if (данныеAttributes != null)
            {
                // These properties are appended after filtering, so the visibility, multi-edit and
                // rights checks are not applied to them.
                filtered.AddRange(данныеAttributes.получитьДополнительныеСвойства(context));
            }
            // Sorting after the additions lets ordered extra properties interleave with the rest
            // by Порядок.
            filtered.Sort(new MyPropertyComparer());
            var result = new PropertyDescriptorCollection(null);
            foreach (var item in filtered)
            {
                 result.Add(item);
            }
            return result;
        }

        static List<MyPropertyDescriptor> Filter(object value, IEnumerable<MyPropertyDescriptor> properties, bool manyInstances)
        {
            var result = new List<MyPropertyDescriptor>();

            // The filters are lazy and chained, so PolicyChecker sees only descriptors that passed
            // the Browsable test and, for arrays, the МультиНастройка test.
            properties = properties.Where(pd => pd.Browsable);

            if (manyInstances)
            {
                properties = properties.Where(pd => pd.МультиНастройка);
            }

            // One checker per call, so the rights are read from value once and shared by all
            // descriptors.
            var policyChecker = new PolicyChecker(value);

            foreach (var item in properties
                .Select(pd => new {Descriptor = pd, Policy = policyChecker.Check(pd) })
                .Where(item => item.Policy != PolicyChecker.PolicyCheckResult.Invisible))
            {
                if (item.Policy == PolicyChecker.PolicyCheckResult.Readonly)
                {
                    // Read-only descriptors stay listed but cannot be edited in the grid.
                    item.Descriptor.ReadOnly = true;
                }
                result.Add(item.Descriptor);
            }
            return result;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
                                                                   Attribute[] attributes)
        {
            var result = base.GetProperties(context, value, attributes);
            // When the base converter supplies no collection, an empty one is returned rather than
            // null.
            if (result == null)
            {
                return PropertyDescriptorCollection.Empty;
            }
            return GetPropertiesBase(context, result.Cast<PropertyDescriptor>(), value);
        }
    }

    public class PolicyChecker
    {
        /// <summary>
        /// Rights of the edited object itself, captured in the constructor. They stay false when
        /// value does not implement IОбъектСУровнемДоступа; Check then has no object to test and
        /// adds no rights violations from them.
        /// </summary>
        bool можемПодключиться;
        bool можемНастраивать;
        bool можемВоспроизводить;
        bool объектМожемУправлять;

        IКомпозитныйОбъект композитныйОбъект;
        IИсточникСигнала источник;
        IОбъектСУровнемДоступа объект;
        /// <summary>
        /// Invisible drops the property, Readonly keeps it but locks it, and Editable leaves it as
        /// is.
        /// </summary>
        public enum PolicyCheckResult
        {
            Invisible,
            Readonly,
            Editable
        }

        public PolicyChecker(object value)
        {
            композитныйОбъект = value as IКомпозитныйОбъект;
            источник = value as IИсточникСигнала;
            объект = value as IОбъектСУровнемДоступа;

            if (объект!=null)
            {
                можемПодключиться = объект.МожемПодключиться;
                можемНастраивать = объект.МожемНастраивать;
                можемВоспроизводить = объект.МожемВоспроизводить;
                объектМожемУправлять = объект.МожемУправлять;
            }
        }

        public PolicyCheckResult Check(MyPropertyDescriptor pd)
        {
            var нарушение = ВидыПрав.Никакие;
            // Index 0 keeps the composite's own object. A positive index checks the sub-object
            // and its own rights flags for this call only.
            var проверяемый = объект;
            bool подключиться = можемПодключиться, настраивать = можемНастраивать,
                воспроизводить = можемВоспроизводить, управлять = объектМожемУправлять;
            // Applies only when the attribute names a positive index and value is a composite;
            // otherwise the object's own rights are used. An element that does not implement
            // IОбъектСУровнемДоступа makes the cast throw InvalidCastException.
            if (pd.Безопасность.ИндексОбъектаВКомпозиции > 0 && композитныйОбъект != null)
            {
                проверяемый = (IОбъектСУровнемДоступа)композитныйОбъект.Объекты[pd.Безопасность.ИндексОбъектаВКомпозиции];
                if (проверяемый != null)
                {
                    подключиться = проверяемый.МожемПодключиться;
                    настраивать = проверяемый.МожемНастраивать;
                    воспроизводить = проверяемый.МожемВоспроизводить;
                    управлять = проверяемый.МожемУправлять;
                }
            }

            // With no object to check, such as a null composite element or a value without access
            // levels, the four rights add no violations.
            if (проверяемый != null)
            {
                if (!подключиться)
                {
                    нарушение |= ВидыПрав.Подключение;
                }
                if (!настраивать)
                {
                    нарушение |= ВидыПрав.Настройка;
                }
                if (!воспроизводить)
                {
                    нарушение |= ВидыПрав.Воспр_Архива;
                }
                if (!управлять)
                {
                    нарушение |= ВидыПрав.Управление;
                }
            }

            // Independent of the checked object: every property of a signal source whose server
            // forbids changes gets the Проект violation.
            if (источник != null && !источник.Сервер.ИзмененияРазрешены)
            {
                нарушение |= ВидыПрав.Проект;
            }

            // Only violations of rights this property depends on remain. For example, missing
            // Настройка and Управление against Зависимость = Настройка leaves only Настройка.
            нарушение &= pd.Безопасность.Зависимость;

            if (нарушение == 0)
            {
                return PolicyCheckResult.Editable;
            }

            // Inverting the keep-masks yields the rights whose violation is not tolerated.
            // Continuing the example, if ОставлятьВидимыми includes Настройка but
            // ОставлятьРедактируемыми does not, the property stays visible but becomes read-only.
            var видимыйИнвертированный = (int)~pd.Безопасность.ОставлятьВидимыми;
            var редактируемыйИнвертированный = (ВидыПрав)~pd.Безопасность.ОставлятьРедактируемыми;

            // Visibility is tested first, so a violation that hides a property takes precedence
            // over one that only locks it.
            if ((видимыйИнвертированный & (int) нарушение) != 0)
            {
                return PolicyCheckResult.Invisible;
            }

            if ((редактируемыйИнвертированный & нарушение) != 0)
            {
                pd.ReadOnly = true;
                return PolicyCheckResult.Readonly;
            }

            // Every remaining violation is covered by both keep-masks, so the property stays
            // editable.
            return PolicyCheckResult.Editable;
        }
    }
}
