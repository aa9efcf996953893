/*
 * Lets extenders contribute extra property descriptors and lets transformers rewrite each
 * descriptor; both are kept as event handlers that the returned IDisposable's callback removes
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ВидеоКлиент.utils.Convertors;
using commonUtils;

namespace ВидеоКлиент.UI
{
	public class PropertiesManager : IPropertiesManager
	{
		private event Func<ITypeDescriptorContext, object, IEnumerable<PropertyDescriptor>> AcquireAdditionalProperties;
		private event Func<PropertyDescriptor, ITypeDescriptorContext, object, MyPropertyDescriptor> TransformProperties;

		public IDisposable SubscribePropertiesExtender(IPropertiesExtender extender)
		{
			AcquireAdditionalProperties += extender.GetProperties;
			return new DisposableWrapper<IPropertiesExtender>(extender, e =>
			{
				AcquireAdditionalProperties -= e.GetProperties;
			});
		}

		public IDisposable SubscribePropertiesTransformer(IPropertiesTransformer transformer)
		{
			TransformProperties += transformer.TransformProperty;
			return new DisposableWrapper<IPropertiesTransformer>(transformer, e =>
			{
				TransformProperties -= e.TransformProperty;
			});
		}

		public IEnumerable<PropertyDescriptor> GetProperties(ITypeDescriptorContext context, object value)
		{
			// The results of all extenders are concatenated in subscription order, and an empty
			// array comes back when none are subscribed.
			return AcquireAdditionalProperties?.GetInvocationList()
				.SelectMany(item => (IEnumerable<PropertyDescriptor>) item.DynamicInvoke(context, value)) ??
				new PropertyDescriptor[0];
		}

		public MyPropertyDescriptor Transform(PropertyDescriptor pd, ITypeDescriptorContext context, object value)
		{
			// Transformers run as a chain in which each one gets the previous one's output,
			// starting from pd, so two transformers give T2(T1(pd)); with none subscribed the
			// result is null.
			return (MyPropertyDescriptor) TransformProperties?.GetInvocationList()
				.Aggregate(pd, (current, action) => (MyPropertyDescriptor) action.DynamicInvoke(current, context, value));
		}
	}
}
