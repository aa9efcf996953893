using System;
using System.ComponentModel;
using System.Globalization;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// An object shown in the inspector's property grid. Mono's grid asks the services of its rows
	/// (the editors' provider, the converters' context) of the selected object's own site, not of the
	/// grid's, and its root row has no instance for the object's converter; so the inspector hands it
	/// each object in this shell, with the grid's site. The rows stay the object's own: its
	/// properties, converter and editor, and the object is their owner (ITypeDescriptorContext.Instance,
	/// the object a value is set on). Mono's grid then puts the owner in the shell's place, so an
	/// object that is a component gets the site too.
	/// </summary>
	public sealed class ОбъектСоСлужбами : ICustomTypeDescriptor, IComponent
	{
		public readonly object Объект;

		public ОбъектСоСлужбами(object объект, ISite site)
		{
			Объект = объект;
			Site = site;
		}

		/// <summary>The object itself, whether shown in a shell or not.</summary>
		public static object Снять(object объект)
		{
			return объект is ОбъектСоСлужбами оболочка ? оболочка.Объект : объект;
		}

		public ISite Site { get; set; }
		event EventHandler IComponent.Disposed { add { } remove { } }
		void IDisposable.Dispose() { }

		public override string ToString() => Объект.ToString();

		AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(Объект);
		string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(Объект);
		string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(Объект);
		TypeConverter ICustomTypeDescriptor.GetConverter() => new Конвертер(TypeDescriptor.GetConverter(Объект), Объект);
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(Объект);
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(Объект);
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(Объект, editorBaseType);
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(Объект);
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(Объект, attributes);
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => TypeDescriptor.GetProperties(Объект);
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => TypeDescriptor.GetProperties(Объект, attributes);
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => Объект;

		/// <summary>
		/// The object's converter, given the object instead of its shell; the grid's root row (Mono's
		/// has no owner) gives the object as the context's instance, as the converters read it.
		/// </summary>
		private sealed class Конвертер : TypeConverter
		{
			private readonly TypeConverter конвертер;
			private readonly object объект;

			public Конвертер(TypeConverter конвертер, object объект)
			{
				this.конвертер = конвертер;
				this.объект = объект;
			}

			public override bool GetPropertiesSupported(ITypeDescriptorContext context) => конвертер.GetPropertiesSupported(context);

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
				=> конвертер.GetProperties(context?.Instance == null ? new Контекст(context, объект) : context, Снять(value), attributes);

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => конвертер.CanConvertTo(context, destinationType);

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
				=> конвертер.ConvertTo(context, culture, Снять(value), destinationType);
		}

		/// <summary>The grid's context, given the object as its instance where it has none (Mono's grid refreshing its root row asks the object's own converter).</summary>
		public static ITypeDescriptorContext СОбъектом(ITypeDescriptorContext context, object объект)
			=> context != null && context.Instance == null ? new Контекст(context, Снять(объект)) : context;

		/// <summary>The grid's context with the object as its instance.</summary>
		private sealed class Контекст : ITypeDescriptorContext
		{
			private readonly ITypeDescriptorContext контекст;

			public Контекст(ITypeDescriptorContext контекст, object объект)
			{
				this.контекст = контекст;
				Instance = объект;
			}

			public object Instance { get; }
			public IContainer Container => контекст?.Container;
			public PropertyDescriptor PropertyDescriptor => контекст?.PropertyDescriptor;
			public bool OnComponentChanging() => контекст?.OnComponentChanging() ?? true;
			public void OnComponentChanged() => контекст?.OnComponentChanged();
			public object GetService(Type serviceType) => контекст?.GetService(serviceType);
		}
	}
}
