/*
 * Builds the image list used for pin icons. It holds three built-in images copied from a supplied
 * list under fixed key strings, plus every file in an Icons folder beside the assembly that loads
 * as an icon, keyed by its full path. The indexer looks images up by key and lets callers replace
 * one.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ВидеоКлиент.Логика
{
    public class PinsImageList : IPinsImageList
    {
        public const string ConnectedKeyString = "Connected";
        public const string DisconnectedKeyString = "Disconnected";
        public const string UnknowedKeyString = "Unknowed";

        public ImageList ImageList { get; private set; }

        public PinsImageList(ImageList imageList)
        {
            ImageList = new ImageList {ColorDepth = ColorDepth.Depth32Bit};
            // imageList must hold at least 19 images, or the index here throws out of range.
            ImageList.Images.Add(ConnectedKeyString, imageList.Images[14]);
            ImageList.Images.Add(DisconnectedKeyString, imageList.Images[13]);
            ImageList.Images.Add(UnknowedKeyString, imageList.Images[18]);
            // A missing or unreadable Icons folder is swallowed, leaving only the three defaults.
            // A file that isn't a valid icon is skipped on its own.
            try
            {
                foreach (var file in Directory.EnumerateFiles(
                    Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location) ?? string.Empty, "Icons")))
                {
                    try
                    {
                        var icon = new Icon(file);
                        ImageList.Images.Add(file, icon);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            catch (Exception) {}
        }

        public Image this[string path]
        {
            set
            {
                // Removing first keeps one image per key instead of adding a second entry with the
                // same key.
                ImageList.Images.RemoveByKey(path);
                ImageList.Images.Add(path, value);
            }
            get { return ImageList.Images[path]; }
        }
    }
}
