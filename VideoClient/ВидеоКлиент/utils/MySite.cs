using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// The site of a property grid: the editors of its properties get the services of the given
	/// container (the log system, the image list, the properties manager ...).
	/// </summary>
	public class MySite : ISite
	{
		private readonly IServiceContainer services;

		public MySite(IServiceContainer services)
		{
			this.services = services;
		}

		public IComponent Component => null;

		public IContainer Container => null;

		public bool DesignMode => false;

		public string Name { get; set; }

		public object GetService(Type serviceType)
		{
			return services.GetService(serviceType);
		}
	}
}
