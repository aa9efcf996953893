/*
 * Drop-down editor and value painter for an alarm level. The value -1 means "use the group's alarm
 * level". The list shows the four levels in stdValues as icon items, preselects the current one,
 * closes on the first change and returns the chosen item's Tag. GetPaintValueSupported and
 * PaintValue draw the level's icon in the grid. No icon is drawn for -1 or for a multi-selection
 * whose levels differ.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils.Convertors;
using System.Windows.Forms;
using vi;

namespace ВидеоКлиент.utils.Editors
{
    public class УровеньТревогиEditor : UITypeEditor
    {
        /// <summary>
        /// -1 is not a named level; it is the group-level entry and is listed first.
        /// </summary>
        ТипСобытияEnum[] stdValues = new ТипСобытияEnum[] 
        {
            (ТипСобытияEnum)(-1),//"Использовать уровень тревоги группы",
            ТипСобытияEnum.Инфо,
            ТипСобытияEnum.Предупреждение,
            ТипСобытияEnum.Тревога
        };

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A null value is treated as -1, so the group entry is preselected.
            ТипСобытияEnum current = (ТипСобытияEnum)(-1);
            if(value != null)
                current = (ТипСобытияEnum)value;

            IWindowsFormsEditorService slv = (IWindowsFormsEditorService)
              provider.GetService(typeof(IWindowsFormsEditorService));

            if (slv == null)
                return base.EditValue(context, provider, value);

            GListBox listBox = new GListBox();
            listBox.ImageList = Log.internalImageList;
            // Rows are as tall as the icons in the shared image list.
            listBox.ItemHeight = listBox.ImageList.ImageSize.Height;
            foreach (ТипСобытияEnum tse in stdValues)
            {
                int i = (int)tse;
                // The caption index is shifted by one, so -1 reads значения[0] and every other
                // level reads the entry after its own numeric value.
                GListBoxItem lbi = new GListBoxItem(ТипСобытияConvertor.значения[i + 1], i);
                lbi.Tag = tse;//for getting an event value
                listBox.Items.Add(lbi);

                if (tse == current)
                    listBox.SelectedItem = lbi;
            }
            listBox.Tag = slv;
            listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
            slv.DropDownControl(listBox);
            // If nothing is selected when the list closes, the value is returned unchanged.
            if (listBox.SelectedItem != null)
                value = ((GListBoxItem)listBox.SelectedItem).Tag;

            return value;
        }


        void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ((IWindowsFormsEditorService)((Control)sender).Tag).CloseDropDown();
        }

        /// <summary>
        /// For a collection, an icon is shown only when all levels match and are not -1. For
        /// example, {Тревога, Тревога} gives true, while {Тревога, Инфо} and an empty collection
        /// give false. A single object set to -1 defers to the base.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            bool firstValue = false;
            ТипСобытияEnum value = (ТипСобытияEnum)(-1);
            if (context.Instance is System.Collections.ICollection)
            {
                foreach (IОбъектСУровенемТревоги сурТр in (System.Collections.ICollection)context.Instance)
                    if (!firstValue)
                    {
                        value = сурТр.УровеньТревоги;
                        firstValue = true;
                    }
                    else
                        if (сурТр.УровеньТревоги != value)
                            return false;//все значени не совпадают
                if (value == (ТипСобытияEnum)(-1))//все значения использовать уровень группы
                    return false;
            }
            else
            {
                // A non-collection instance is cast directly to IОбъектСУровенемТревоги.
                var v = (IОбъектСУровенемТревоги)context.Instance;
                if (v.УровеньТревоги == (ТипСобытияEnum)(-1))//использовать уровень тревоги группы
                    return base.GetPaintValueSupported(context);
            }
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            ТипСобытияEnum type = (ТипСобытияEnum)e.Value;
            if (type == (ТипСобытияEnum)(-1))
                return;
            // The enum's numeric value is used directly as the index into Log.internalImageList.
            System.Drawing.Image icon = Log.internalImageList.Images[(int)type];
            e.Graphics.DrawImageUnscaled(icon, e.Bounds);
        }
    }
}
