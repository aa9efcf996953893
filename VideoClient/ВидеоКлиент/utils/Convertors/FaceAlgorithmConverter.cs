using MyMenu;

namespace ВидеоКлиент.utils.Convertors
{
    /// <summary>
    /// The analytics module, by the descriptions of FaceAlgorithm.
    /// </summary>
    public class FaceAlgorithmConverter : myEnumConverter
    {
        public FaceAlgorithmConverter()
            : base(typeof(FaceAlgorithm))
        {
        }
    }
}
