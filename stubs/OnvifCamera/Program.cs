// Stand-in for an ONVIF camera: runs the camera on 127.0.0.1 at the given port (default 8899).
using System;
using System.Threading;

namespace OnvifCamera
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var camera = new Camera(args.Length > 0 ? int.Parse(args[0]) : 8899);
            Console.WriteLine("ONVIF camera stand-in on 127.0.0.1:" + camera.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
