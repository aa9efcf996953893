namespace ВидеоКлиент.Imp.Axis
{
    /// <summary>
    /// The Axis connection factory the hosting program hands in (the control sets its
    /// PoorManAxisDependencyResolver at start).
    /// </summary>
    public static class AxisDependencyResolver
    {
        public static IAxisDependencyResolver Instance { get; set; }
    }
}
