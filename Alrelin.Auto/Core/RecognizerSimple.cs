/*
 * Recognizes frames synchronously on the thread that delivers them. The first frame after
 * construction is passed on without recognition, and each later one is recognized with saving to
 * disc off.
 */
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.Auto.Core.Exeptions;
using Alrelin.BL.BD;
using Alrelin.BL.BD.Requests;
using Alrelin.DominationWrapper;
using Domination;
using System.Windows.Forms;

namespace Alrelin.Auto.Core
{
    public class RecognizerSimple : Recognizer
    {
        private bool _isFirstImage;
        public RecognizerSimple(RecParams param)
            : base(param)
        {
            _isFirstImage = true;
        }

        protected override void OnAddImage(ref ImageInfo2 imageInfo)
        {
            if (_isFirstImage)
            {
                _isFirstImage = false;
                SendImageWithoutRecognize(ref imageInfo);
                return;
            }
            RecognizeImageInternal(ref imageInfo, false);
        }
    }
}
