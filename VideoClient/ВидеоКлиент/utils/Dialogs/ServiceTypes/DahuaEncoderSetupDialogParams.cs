using System;

namespace ВидеоКлиент.utils.Dialogs.ServiceTypes
{
    /// <summary>
    /// What the encoder setup dialog is opened with: the server's cameras, the most IP cameras the
    /// server takes, the first channel of the encoder's group, the encoder's address and account,
    /// and the method that adds the encoder (dialog, cameras to add, cameras to tune, first
    /// channel, login, password, address).
    /// </summary>
    public class DahuaEncoderSetupDialogParams<TDialog>
    {
        public int FirstChannelNumber { get; set; }

        public int IpCamsMaxCount { get; set; }

        public string[] Cameras { get; set; }

        public string IpAddress { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public Action<TDialog, int, int, int, string, string, string> AddEncoder { get; set; }
    }
}
