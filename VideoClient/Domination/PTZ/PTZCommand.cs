/*
 * Immutable PTZ command made of a kind, the raw string returned by ToString, and an optional
 * direction and speed. Equality compares kind, direction and speed, while the hash uses the
 * string.
 */
namespace Domination.PTZ {
  public class PTZCommand {
    readonly string cmdString;
    readonly int direction;
    readonly PTZCommands cmd;
    readonly int speed;

    public int Direction {
      get { return direction; }
    }

    public int Speed {
      get { return speed; }
    }

    public PTZCommands Command {
      get { return cmd; }
    }

    public PTZCommand(PTZCommands cmd, string cmdString, int direction = 0, int speed = 0) {
      this.cmd = cmd;
      this.speed = speed;
      this.cmdString = cmdString;
      this.direction = direction;
    }

    /// <summary>
    /// Emptiness depends only on the string, so a command with a kind and speed but no string
    /// counts as empty.
    /// </summary>
    public bool IsEmpty { get { return string.IsNullOrEmpty(cmdString); } }

    public string ToDebugString() {
      return "cmd = " + cmd + ", cmdString = " + cmdString + ", direction = " + direction + ", speed = " + speed;
    }

    public override string ToString() {
      return cmdString;
    }

      public bool Equals(PTZCommand ptzCmd, bool ignoreSpeed) {
      if (ptzCmd == null) {
        return false;
      }
      if (cmd != ptzCmd.cmd) {
        return false;
      }
      if (direction != ptzCmd.direction) {
        return false;
      }

      // Only whether speed is zero counts here: 3 and 7 match, but 0 and 5 do not.
      if (ignoreSpeed) {
        return (speed == 0 && ptzCmd.speed == 0) || (speed != 0 && ptzCmd.speed != 0);
      }

      return speed == ptzCmd.speed;
    }

    public override bool Equals(object obj) {
      return Equals(obj as PTZCommand,false);
    }

    public override int GetHashCode() {
      return cmdString.GetHashCode();
    }
  }
}
