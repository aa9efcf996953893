/*
 * Lets a GPIO macro command choose its target output pin from a drop-down tree of the IP cameras
 * on the command's server that have output pins. The value is a pair made of the camera sequence
 * number and the pin index. The tree preselects the matching pin, allows only pin nodes to be
 * selected, and closes on the first selection. When something needed is missing or nothing is
 * selected, the result comes from the base UITypeEditor, which returns the value unchanged.
 */
using System;
using System.Linq;
using Domination.VideoOutput;
using ВидеоКлиент.utils.Dialogs;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using ВидеоКлиент.Imp;
using ВидеоКлиент.Логика;
using static ВидеоКлиент.Imp.Helpers;

namespace ВидеоКлиент.utils.Editors
{
    public class КомандаIPCamGPIOАргументEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var pair = value as Tuple<int, int>;
            var команда = context.Instance as Imp.Макросы.КомандаIPCamGPIO;
            var service = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            if (service == null || pair == null || команда == null)
                return base.EditValue(context, provider, value);

            var tree = new System.Windows.Forms.TreeView();
            var imageList = (System.Windows.Forms.ImageList)provider.GetService(typeof(System.Windows.Forms.ImageList));
            tree.ImageList = imageList;

            var видеоустройства = команда.Камера.Сервер.Видеоустройства;

            // The shared device list is enumerated inside the read lock taken on its SyncRoot.
            using (var @lock = vi.ReadLock.Lock(видеоустройства.SyncRoot))
            {
                foreach (var видеовход in видеоустройства)
                {
                    var камера = видеовход as IPКамера;
                    if (камера != null)
                    {
                        // A camera without output pins gets no node at all.
                        if (камера.GPIO.OutPins.Count != 0)
                        {
                            var camNode = new TreeNode(видеовход.ToString()) { ImageIndex = 52 };
                            camNode.SelectedImageIndex = camNode.ImageIndex;
                            foreach (var outPin in камера.GPIO.OutPins)
                            {
                                var node = new TreeNode(outPin.ToString()) { ImageIndex = 13, Tag = outPin };
                                node.SelectedImageIndex = node.ImageIndex;
                                camNode.Nodes.Add(node);
                                // For example, pair (3, 1) preselects pin 1 under the camera
                                // numbered 3. This happens before the event handlers are attached,
                                // so it does not close the drop-down.
                                if (pair.Item1 == видеовход.ПорядковыйНомер && pair.Item2 == outPin.Index)
                                {
                                    tree.SelectedNode = node;
                                }
                            }
                            tree.Nodes.Add(camNode);
                        }
                    }
                }
            }

            tree.BeforeSelect += (object sender, TreeViewCancelEventArgs args) =>
            {
                // Camera nodes carry no Tag, so selecting one is cancelled; only pin nodes can
                // become selected.
                args.Cancel |= args.Node != null && args.Node.Tag == null;
            };
            tree.AfterSelect += (object sender, TreeViewEventArgs args) =>
            {
                service.CloseDropDown();
            };

            service.DropDownControl(tree);

            // If the list is closed without a new choice, the preselected pin is still the
            // selected node and is returned.
            if (tree.SelectedNode != null)
            {
                var selectedPin = (IGPIOOutPin)tree.SelectedNode.Tag;
                // The pair is rebuilt from the pin's own camera, not from where the pin sits in
                // the tree.
                return Tuple.Create(selectedPin.GPIO.Camera.ПорядковыйНомер, selectedPin.Index);
           }
            return base.EditValue(context, provider, value);
        }
    }
}
