namespace ListViewEx{
/// <summary>
/// Представляет ColumnHeader, расширенный новыми свойствами.
/// </summary>
public class ColumnHeaderWToolTip : System.Windows.Forms.ColumnHeader
{
	private string toolTipText;

	/// <summary>
	/// Возвращает и задаёт текст всплывающей подсказки.
	/// </summary>
	public string ToolTipText{
		// Never returns null, so callers can test for an empty hint without a null check.
		get{return toolTipText==null?string.Empty:toolTipText;}
		set{toolTipText=value;}
	}
}//class ColumnHeaderWToolTip
}//namespace
