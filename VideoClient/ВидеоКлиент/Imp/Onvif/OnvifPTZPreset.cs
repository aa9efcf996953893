namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// A PTZ preset of the camera; lists show it by name and commands refer to it by token.
    /// </summary>
    public class OnvifPTZPreset
    {
        public string name { get; }

        public string token { get; }

        public OnvifPTZPreset(string name, string token)
        {
            this.name = name;
            this.token = token;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
