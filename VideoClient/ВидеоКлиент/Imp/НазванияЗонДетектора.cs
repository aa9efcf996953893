namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// Names of a camera's eight detector zones, kept in the camera's settings ("zone.[i].name");
    /// a zone with no name is "Зона i+1".
    /// </summary>
    public class НазванияЗонДетектора : IНазванияЗонДетектора
    {
        public const int ЧИСЛО_ЗОН = 8;

        private readonly ПередатчикКомманды камера;

        public НазванияЗонДетектора(ПередатчикКомманды камера)
        {
            this.камера = камера;
        }

        public string this[int i]
        {
            get
            {
                string название = камера.получитьНастройку("zone.[" + i + "].name", "");
                return string.IsNullOrEmpty(название) ? "Зона " + (i + 1) : название;
            }
            set { камера.изменитьНастройку("zone.[" + i + "].name", value ?? ""); }
        }

        public int Count
        {
            get { return ЧИСЛО_ЗОН; }
        }
    }
}
