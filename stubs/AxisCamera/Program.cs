// Stand-in for an Axis PTZ camera: starts Camera with the settings file (default AxisCamera.ini
// beside the program) and prints each command it is told until stopped.
using System;
using System.IO;
using System.Threading;

namespace AxisCamera
{
    static class Program
    {
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AxisCamera.ini");
            int port = 8081;
            string user = "", password = "";
            bool random = false;
            var presets = new System.Collections.Generic.List<Preset>();
            foreach (var line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 0)
                    continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "port": port = int.Parse(value); break;
                    case "user": user = value; break;
                    case "password": password = value; break;
                    case "random": random = value == "yes"; break;
                    case "preset":
                        var f = value.Split(' ');
                        presets.Add(new Preset { Number = int.Parse(f[0]), Name = f[1], Time = int.Parse(f[2]) });
                        break;
                }
            }
            var camera = new Camera(port, user, password) { Presets = presets, RandomEnabled = random };
            camera.Told += command => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + command);
            camera.Start();
            Console.WriteLine("Axis camera stand-in on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
