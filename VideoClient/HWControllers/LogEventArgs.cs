/*
 * Read-only carrier for one log record: source host, login, command code, value and a uint time,
 * each exposed through a property.
 */
namespace HWControllers {
    public class LogEventArgs {
        private string src_ip;
        private string login;
        private string val;
        private byte command;
        private uint time;

        public string Host { get { return src_ip; } }
        public string Login { get { return login; } }
        public string Value { get { return val; } }
        public byte Command { get { return command; } }
        public uint Time { get { return time; } }

        /// <summary>
        /// The argument order puts command before val, unlike the field order.
        /// </summary>
        public LogEventArgs(string src_ip,string login,byte command,string val,uint time){
            this.src_ip=src_ip;
            this.login=login;
            this.val=val;
            this.command=command;
            this.time=time;
        }
    }
}
