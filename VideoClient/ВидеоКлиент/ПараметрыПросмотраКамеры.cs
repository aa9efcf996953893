/*
 * Holds a camera's viewing settings, a time gap and a full-frame flag; Default sets them to 100
 * and false.
 */
namespace ВидеоКлиент
{
    public struct ПараметрыПросмотраКамеры
    {
        public static ПараметрыПросмотраКамеры Default = new ПараметрыПросмотраКамеры(100, false);
        public int TimeGap;
        public bool FullFareme;

        public ПараметрыПросмотраКамеры(int TimeGap, bool FullFareme)
        {
            this.TimeGap = TimeGap;
            this.FullFareme = FullFareme;
        }
    }
}
