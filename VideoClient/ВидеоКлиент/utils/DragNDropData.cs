namespace ВидеоКлиент.utils
{
	/// <summary>
	/// What is dragged from the object tree (or another source) to a view, a list or a dialog:
	/// the object itself and the control it is dragged from.
	/// </summary>
	public class DragNDropData
	{
		public object obj;
		public object sender;

		public DragNDropData(object obj, object sender)
		{
			this.obj = obj;
			this.sender = sender;
		}

		/// <summary>Anything else the source hands to its own drop handlers.</summary>
		public object UserData { get; set; }
	}
}
