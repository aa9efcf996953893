using CommonControls.Interfaces;

namespace ВидеоКлиент
{
    /// <summary>
    /// The export panel as the player's logic sees it: the period to export and whether an export
    /// runs.
    /// </summary>
    public interface IExportPanel
    {
        IКалендарь StartDate { get; }

        IКалендарь EndDate { get; }

        bool ИдётЭкспорт { get; }
    }
}
