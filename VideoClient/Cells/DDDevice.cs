/*
 * Bundles guid, name and desc strings for a device; ToString returns only desc, so displays of the
 * object show the description.
 */
namespace Cells
{
	public class DDDevice
	{
		public string guid;
		public string name;
		public string desc;
		
		public DDDevice(string guid, string name, string desc)
		{
			this.guid = guid;
			this.name = name;
			this.desc = desc;
		}

		public override string ToString()
		{
			return this.desc;
		}

	}

}
