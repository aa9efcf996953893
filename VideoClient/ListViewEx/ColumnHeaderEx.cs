namespace ListViewEx{
/// <summary>
/// Represents a column header extended with new funcionality
/// </summary>
public class ColumnHeaderEx : ColumnHeaderWToolTip
{
	private string propertyName;

	/// <summary>
	/// Returns and sets name of a subitem's property 
	/// </summary>
	public string PropertyName{
		// Never returns null; an unset name reads as an empty string.
		get{return propertyName==null?string.Empty:propertyName;}
		set{propertyName=value;}
	}
}//class ColumnHeaderEx
}//namespace
