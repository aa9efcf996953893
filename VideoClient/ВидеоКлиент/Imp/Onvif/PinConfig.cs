namespace ВидеоКлиент.Imp.Onvif
{
    /// <summary>
    /// A camera contact as the ONVIF device reports it: its token and its resting state.
    /// </summary>
    public abstract class PinConfig
    {
        public string Token { get; }

        public IdleState IdleState { get; }

        protected PinConfig(string token, IdleState idleState)
        {
            Token = token;
            IdleState = idleState;
        }
    }

    /// <summary>
    /// A relay output; DelaySeconds is how long a monostable relay stays switched.
    /// </summary>
    public class RelayConfig : PinConfig
    {
        public IsRelayMonostable Mode { get; }

        public int DelaySeconds { get; }

        public RelayConfigOptions SupportedOptions { get; set; }

        public RelayConfig(string token, IdleState idleState, IsRelayMonostable mode, int delaySeconds)
            : base(token, idleState)
        {
            Mode = mode;
            DelaySeconds = delaySeconds;
        }
    }

    /// <summary>
    /// The modes and delay times (seconds) the device accepts for a relay.
    /// </summary>
    public class RelayConfigOptions
    {
        public IsRelayMonostable[] Modes { get; }

        public int[] DelayTimes { get; }

        public RelayConfigOptions(IsRelayMonostable[] modes, int[] delayTimes)
        {
            Modes = modes;
            DelayTimes = delayTimes;
        }
    }

    public class DigitalInputConfig : PinConfig
    {
        public DigitalInputConfigOptions SupportedOptions { get; set; }

        public DigitalInputConfig(string token, IdleState idleState)
            : base(token, idleState)
        {
        }
    }

    /// <summary>
    /// The resting states the device accepts for its digital inputs.
    /// </summary>
    public class DigitalInputConfigOptions
    {
        public IdleState[] SupportedIdleStates { get; }

        public DigitalInputConfigOptions(IdleState[] supportedIdleStates)
        {
            SupportedIdleStates = supportedIdleStates;
        }
    }
}
