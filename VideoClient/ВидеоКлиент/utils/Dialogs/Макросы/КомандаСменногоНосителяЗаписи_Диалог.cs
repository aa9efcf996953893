/*
 * A user control that edits a start and end time. Each end is split between a date picker and a
 * time control. Value joins them into a TimeInterval on read and splits an interval back into them
 * on write.
 */
namespace ВидеоКлиент.utils.Dialogs.Макросы
{
    using System.Windows.Forms;

    using commonUtils;

    public partial class КомандаСменногоНосителяЗаписи_Диалог : UserControl
    {
        public TimeInterval Value
        {
            get
            {
                var result = new TimeInterval();
                // Only the picker's date is used; the time of day comes from timeControl_Begin.
                result.начало = dateTimePicker_Начало.Value.Date.Add(timeControl_Begin.Value);
                result.конец = dateTimePicker_Конец.Value.Date.Add(timeControl_End.Value);
                return result;
            }
            set
            {
                // A value before the picker's MinDate makes this assignment throw. Its time part
                // also goes to the time control, because the getter ignores the picker's time.
                dateTimePicker_Начало.Value = value.начало;
                timeControl_Begin.Value = value.начало.TimeOfDay;

                dateTimePicker_Конец.Value = value.конец;
                timeControl_End.Value = value.конец.TimeOfDay;
            }
        }
        public КомандаСменногоНосителяЗаписи_Диалог()
        {
            InitializeComponent();
        }
    }
}
