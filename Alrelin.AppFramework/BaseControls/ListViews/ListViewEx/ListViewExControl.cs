using System.Windows.Forms;

namespace ListViewEx
{
    /// <summary>
    /// Base for in-cell editors. Tab and Shift+Tab are turned into DirectionChoose events, which
    /// the list uses to move to the neighbouring cell.
    /// </summary>
    public class ListViewExControl : UserControl
    {
        public ListViewExControl() : base()
        {
        }
        protected virtual void ToSide(Direction direction)
        {
            if (DirectionChoose != null)
            {
                DirectionChoose(direction);
            }
        }

        public event DirectionChooseHandler DirectionChoose;

        public delegate void DirectionChooseHandler(Direction direction);


        /// <summary>
        /// Returning true consumes Tab, so focus stays put and the list chooses the next cell
        /// itself. Other keys fall through unhandled.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Tab:
                    ToSide(Direction.Right);
                    return true;

                case Keys.Shift | Keys.Tab:
                    ToSide(Direction.Left);
                    return true;
            }
            return false;
        }
    }
}
