/*
 * Restricts which tree objects a marker editor offers: selection accepts camera markers and empty
 * markers, while the add filter admits cameras, monitors and servers but rejects any IPКамера with
 * IsAdam set. Objects without a marker are treated as carrying МаркерИсточника.Empty.
 */
using vi;
using ВидеоКлиент.Imp;

namespace ВидеоКлиент.utils.Editors
{
	public class BindedPresenterEditor : МаркерДляPropertyGridHostRegEditor
	{
		protected override bool можемВыбратьОбъект(IОбъектВДереве объект)
		{
			var binded = объект as IОбъектСМаркером;
			var маркер = binded?.Маркер ?? МаркерИсточника.Empty;
			return маркер.Тип == ТипИсточникаEnum.Камера || маркер.IsEmpty();
		}

		protected override bool можемДобавитьОбъект(IОбъектВДереве объект)
		{
			if (объект == null)
				return true;
			var camera = объект as IPКамера;
			if (camera != null && camera.IsAdam)
				return false;
			var binded = объект as IОбъектСМаркером;
			var маркер = binded?.Маркер ?? МаркерИсточника.Empty;
			// servers are added so their cameras can be reached
			return маркер.Тип == ТипИсточникаEnum.Камера || маркер.Тип == ТипИсточникаEnum.Монитор || маркер.Тип == ТипИсточникаEnum.Сервер;
		}
		
		protected override bool добавлятьНичего => true;
	}
}
