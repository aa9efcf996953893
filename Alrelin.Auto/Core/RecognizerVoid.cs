/*
 * Forwards every frame without recognizing it, attaching a result with the channel index, the
 * frame time and a recognition zone. The constructor starts the database dispatchers, and
 * switching working mode on sends the current recognition parameters through OptionsRequester.
 */
using Alrelin.AppFramework.Core;
using Alrelin.AppFramework.Core.Lock;
using Alrelin.BL.BD;
using Alrelin.DominationWrapper;
using Alrelin.Extentions.Loging;
using System;
using System.Drawing;
using Domination;
using Alrelin.BL.BD.Requests;

namespace Alrelin.Auto.Core
{
    public class RecognizerVoid : Recognizer
    {
        #region Konstructor        
        public RecognizerVoid(RecParams param)
            : base(param)
        {            
            StartDBDispatchers();
        }
        #endregion Konstructor

        #region Public/Protecred methodss

        protected override void OnAddImage(ref ImageInfo2 imageInfo)
        {
            var recblockZone = new RecogResult(_index);
            // The frame time is read as a Windows file time: 100-nanosecond ticks since 1601, in
            // UTC.
            DateTime imageTime = DateTime.FromFileTimeUtc(imageInfo.time);
            recblockZone.frameTime = imageTime;

            if (!_needSaveToDB)
            {
                // Outside working mode, the zone is the frame inset by indention1 at the left and
                // top and by indention2 at the right and bottom: width 1280 with X indents 50 and
                // 30 gives x 50 and width 1200. In working mode the zone is empty.
                recblockZone.recZone = new Rectangle(
                    _recognitionParams.indention1.X,
                    _recognitionParams.indention1.Y,
                    (int)_width - _recognitionParams.indention2.X - _recognitionParams.indention1.X,
                    (int)_height - _recognitionParams.indention2.Y - _recognitionParams.indention1.Y
                    );
            }
            else
            {
                recblockZone.recZone = Rectangle.Empty;
            }
            SendImageWithoutRecognize(ref imageInfo, recblockZone);
        }

        public override bool IsWorkingMode
        {
            get { return _needSaveToDB; } 
            set 
            { 
                _needSaveToDB = value;
                if (value)
                {
                    OptionsRequester.SetRecParams(_recognitionParams);
                }
            }
        }
        #endregion Public/Protecred methodss
    }
}
