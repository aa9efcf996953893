using System.ComponentModel;

namespace ВидеоКлиент.utils.Convertors
{
	/// <summary>
	/// Summary description for PortExclusiveConverter.
	/// </summary>
  public class PortExclusiveConverter : PortConverter
	{
    /// <summary>
    /// Exclusive means the grid accepts only listed ports and rejects typed-in values.
    /// </summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return true;
    }
	}
}
