namespace vi
{
    /// <summary>
    /// Параметры отображений (MainForm): положение разделителя, ширина дерева объектов.
    /// Является контейнером для хранимых настроек распределения окон core'м. Формат - опция.
    /// </summary>
    public class PresentersSettings
    {
        /// <summary>
        /// Положение разделителя между инспектором объектов и аналитическим просмотром.
        /// Задается как процент ширины окна от 0 до 1.
        /// </summary>
        public int SplitterRelativePosition;
      
        /// <summary>
        /// Ширина окна инспектора объектов
        /// </summary>
        public int TreeOfViewsWidth;
    }
}
