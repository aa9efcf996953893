/*
 * Holds one display device's guid and name, fixed at construction, plus a description that the
 * assembly can change and that ToString returns.
 */
using Domination.Drawing;

namespace Cells
{
	public class DeviceDescription
	{
		public string Guid { get; private set; }
		public string Name { get; private set; }

		public string Description { get; internal set; }

		public DeviceDescription(string guid, string name, string desc)
		{
			Guid = guid;
			Name = name;
			Description = desc;
		}

		public override string ToString()
		{
			return Description;
		}
	}
}
