/*
 * Converts macro command lists to editable text and back. One direction writes each SMacrosCommand
 * as the name of its vi.МножествоКомманд value, a space and its args, one per line. The other
 * splits text into lines, skips blank lines and lines starting with "//", and parses each
 * remaining line back into a command.
 */
using System;
using System.Collections;
using packetParser;

namespace ВидеоКлиент.utils
{
    public class ТрансляторМакросов
    {
        public static string транслировать( ArrayList commands )
        {
            string code = "";

            foreach( SMacrosCommand макрокомманда in commands )
            {
                string комманда = ((vi.МножествоКомманд)макрокомманда.command).ToString();
                string аргументы = макрокомманда.args;

                // A space is always written, even when args is empty, so "X " on a line reads back
                // as command X with empty args.
                code += комманда + " " + аргументы + Environment.NewLine;
            }
            
            return code;
        }

        /// <summary>
        /// Parsed commands are appended to the list passed in; existing entries are not cleared.
        /// </summary>
        public static void транслировать( string code, ref ArrayList commands )
        {
            int номерСтроки = 0;

            // Converting the platform line break to "\n" first lets both CRLF and bare LF text
            // split correctly.
            foreach (string строка in code.Replace(Environment.NewLine, "\n").Split('\n'))
            {
                // Counted before the skip checks, so the line number in error messages is the
                // 1-based line in the whole text, blank and comment lines included.
                номерСтроки++;
                if (строка.Length == 0)
                    continue;
                if (строка.StartsWith("//"))
                    continue;

                SMacrosCommand macroCommand = new SMacrosCommand();
                // Only the first space splits, so args keep any spaces they contain, for example
                // "Cmd a b" gives args "a b".
                string[] comm = строка.Split(new char[] { ' ' }, 2);

                vi.МножествоКомманд комманда;

                try
                {
                    // The match ignores case. A line that starts with a space gives an empty name,
                    // and an unknown name fails here as well; both are reported with the line
                    // number.
                    комманда = (vi.МножествоКомманд)Enum.Parse( typeof( vi.МножествоКомманд), comm[0], true);
                }
                catch( Exception )
                {
                   throw new Exception( "[" + номерСтроки + "] " + "Неверная комманда \"" + comm[0] + "\"");
                }

                macroCommand.command = (byte)комманда;
                macroCommand.args = (comm.Length > 1) ? comm[1] : "";

                commands.Add(macroCommand);
            }
        }
    }
}
