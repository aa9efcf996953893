/*
 * Restricts the marker editor to objects on the same host as the edited ПользовательскоеСобытие.
 */
using System;
using System.ComponentModel;
using Domination.Net;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Imp.События;

namespace ВидеоКлиент.utils.Editors
{
	public class UserEventPresenterEditor : МаркерEditor
	{
		ПользовательскоеСобытие userEvent;

		protected override bool добавлятьНичего => true;

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The event is stored before base.EditValue runs, so that можемДобавитьОбъект, which
			// compares marker hosts with this event's NetAddress, sees the event being edited.
			userEvent = context.Instance as ПользовательскоеСобытие;
			return base.EditValue(context, provider, value);
		}

		protected override bool можемДобавитьОбъект(IОбъектВДереве obj)
		{
			return (obj as IОбъектСМаркером)?.Маркер.Host == (Host)userEvent.NetAddress;
		}
	}
}
