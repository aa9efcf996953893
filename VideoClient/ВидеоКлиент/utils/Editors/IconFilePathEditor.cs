/*
 * Drop-down editors for choosing the pin icon of a connection state from the shared pin image
 * list, with a preview painted beside the value. The base class lists every image except the three
 * state defaults, plus its own default under "по умолчанию". It returns the chosen item's IconKey,
 * and PaintValue draws the image for a key. The three subclasses differ only in which state key
 * counts as the default.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using vi;
using vi.VideoPanel.Titles;
using System.Drawing;
using System.ComponentModel;
using System.IO;

namespace ВидеоКлиент.utils.Editors
{
    public abstract class IconFilePathEditor : UITypeEditor
    {
        /// <summary>
        /// The image-list key for this editor's state, and also the key of the default item.
        /// </summary>
        protected abstract string DefaultValue { get; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            var pinsImageList = provider?.GetService(typeof(IPinsImageList)) as IPinsImageList;

            if (service == null || pinsImageList == null)
                return base.EditValue(context, provider, value);
            var listbox = new GListBox();
            var imageList = pinsImageList.ImageList;
            listbox.ImageList = imageList;

            foreach(var key in imageList.Images.Keys)
            {
                var isCustom = (key == DefaultValue);
                // && binds tighter than ||, so an image is listed if it is not one of the three
                // state keys, or if it is this editor's own default key.
                if (key != "Connected" &&
                   key != "Disconnected" &&
                   key != "Unknowed" || isCustom)
                {
                    var listBoxItem = new GListBoxItem
                    {
                        ImageIndex = imageList.Images.IndexOfKey(key),
                        Text = isCustom ? "по умолчанию" : Path.GetFileNameWithoutExtension(key),
                        Tag = isCustom ? new IconKey(DefaultValue) : new IconKey(key, DefaultValue)
                    };


                    listbox.Items.Add(listBoxItem);       
                }
               
            }

            // Closes on the first change of selection, so one click chooses the icon.
            listbox.SelectedIndexChanged += (sender, args) => service.CloseDropDown();

            if (value != null)
                listbox.SelectedItem = value.ToString();

            service.DropDownControl(listbox);

            if (listbox.SelectedItem == null)
                return base.EditValue(context, provider, value);

            // The result is the IconKey stored in the item's Tag, not the item's text.
            return ((GListBoxItem)listbox.SelectedItem).Tag;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            var context = e.Context;
            var conversionKey = e.Value as IconKey;

            if (conversionKey == null)
            {
                base.PaintValue( e );
                return;
            }
    
            var permissonService = context.GetService(typeof(IPinsImageList)) as IPinsImageList;
            if (permissonService == null)
            {
                base.PaintValue(e);
                return;
            }
            
            // The image is looked up by the key's Key; when no image is found, only the base
            // painting runs.
            var image = permissonService[conversionKey.Key];
            
            if (image != null)
            {
                e.Graphics.DrawImage(image, e.Bounds);
            }
            
            base.PaintValue(e);
        }
    }

    
    public class ConnectedIconFilePathEditor : IconFilePathEditor
    {
        protected override string DefaultValue
        {
            get { return "Connected"; }
        }
    } 
    
    public class DisconnectedIconFilePathEditor : IconFilePathEditor
    {
        protected override string DefaultValue
        {
            get { return "Disconnected"; }
        }
    } 
    
    public class UnknowedIconFilePathEditor : IconFilePathEditor
    {
        protected override string DefaultValue
        {
            get { return "Unknowed"; }
        }
    }
    
}
