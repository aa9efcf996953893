/*
 * Passes the first command-line argument to СистемныеСервисы.запуститьСлужбуInternal and returns 0
 * on success as the exit code.
 */
using System;
using commonUtils;

namespace sc_start
{
public class sc_start
{
    [STAThread]
    static int Main(string[] args)
    {

        try
        {
            if (args.Length < 1)
            {
                throw new Exception("Не задана служба.");
            }
            string имяСлужбы = args[0];
            СистемныеСервисы.запуститьСлужбуInternal(имяСлужбы, false);

        }
        catch (Exception)
        {
            // Any exception, including a missing argument, gives exit code 1 and its message is
            // dropped.
            return 1;
        }
        return 0;

    }
}
}
