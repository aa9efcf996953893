using System;

namespace ВидеоКлиент.Imp.Макросы
{
    /// <summary>
    /// Value of the ONVIF PTZ macro command: the preset token to go to, how long the control stays
    /// locked and the command's priority (as АргументPTZ has them for a numbered position).
    /// </summary>
    [Serializable]
    public class OnvifPTZArgs
    {
        public OnvifPTZArgs(string token, int блокировка, int приоритет)
        {
            Token = token;
            Блокировка = блокировка;
            Приоритет = приоритет;
        }

        public string Token { get; private set; }

        public int Блокировка { get; private set; }

        public int Приоритет { get; private set; }
    }
}
