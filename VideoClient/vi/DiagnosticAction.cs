namespace vi
{
	/// <summary>
	/// Immutable after construction: only the constructors set the fields.
	/// </summary>
	public class DiagnosticAction
	{
		private DiagnosticActionHandler action;
		private string name;
		private string description;

		/// <summary>
		/// Действие выполняющее диагностику
		/// </summary>
		public DiagnosticActionHandler Action
		{
			get { return action; }
		}

		/// <summary>
		/// Имя действия
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Описание действия
		/// </summary>
		public string Description
		{
			get { return description; }
		}

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="action"></param>
		/// <param name="description"></param>
		public DiagnosticAction(string name, DiagnosticActionHandler action, string description)
		{
			this.action = action;
			this.name = name;
			this.description = description;
		}

		/// <summary>
		/// .ctor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="action"></param>
		public DiagnosticAction(string name, DiagnosticActionHandler action)
		{
			this.action = action;
			this.name = name;
			// Without an explicit description, the name is shown in its place.
			description = name;
		}
	}
}
