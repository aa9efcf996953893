/*
 * Project implementation that keeps its views in the views tree instead of its own storage.
 * Lookups search view nodes by reference or by name, and new views go under the root as children.
 * Replacements swap a node's data while keeping its tree node and menu item. Sound is stored on
 * each view, and the view-switch button index is forwarded to the favorites views. Init must run
 * before the overrides, because they use the tree and favorites it sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using commonUtils;
using Domination.Net;
using vi;

namespace ВидеоКлиент.UI.TreeOfViews
{
    public class ViewsTreeProject : TProject
    {
        private TreeNode<ViewsTree.TreeObject> viewsTree;
        private FavoritesViews favoritesViews;

        public ViewsTreeProject(TProject imp = null)
            : base(imp)
        {
        }

        public void Init(ViewsTree tree, FavoritesViews favoritesViews)
        {
            this.viewsTree = tree.Root;
            this.favoritesViews = favoritesViews;
        }

        public override void SetView(ВидType вид)
        {
            // Matches the existing node by reference, not by name.
            var node = viewsTree.AsEnumerable().FirstOrDefault(view => {
                var viewObject = view.Data as ViewsTree.ViewObject;
                return viewObject != null && viewObject.View == вид;
            });
            // For an existing node, the new data object carries over the UI node and menu item, so
            // handlers can still update the existing UI. A view not found in the tree is added as
            // a child of the root.
            var viewObject = new ViewsTree.ViewObject(вид);
            if (node != null)
            {
                viewObject.UI = node.Data.UI;
                viewObject.MenuItem = node.Data.MenuItem;
                node.Data = viewObject;
            }
            else
                viewsTree.AddChild(viewObject);
        }

        public override ВидType GetViewAttributes(string name)
        {
            // Returns the first view with that name, or null when none matches.
            var view = viewsTree.AsEnumerable<ViewsTree.ViewObject>().FirstOrDefault(element => element.View.имя == name);
            return view != null ? view.View : null;
        }

        public override void RemoveView(string name, int индексКнопкиПереключенияВидов)
        {
            var node = viewsTree.AsEnumerable().FirstOrDefault(view =>
            {
                var viewObject = view.Data as ViewsTree.ViewObject;
                return viewObject != null && viewObject.View.имя == name;
            });
            if (node != null)
                node.Remove();
            // The button index is stored even when no view was removed.
            ИндексКнопкиПереключенияВидов = индексКнопкиПереключенияВидов;
        }

        public override void CloneView(ВидType старыйВид, ВидType новыйВид)
        {
            // Cells are copied through each cell's Clone, while Sound is assigned directly from
            // the old view.
            новыйВид.Cells = new List<CellType>(старыйВид.Cells.Select(cell => cell.Clone()));
            новыйВид.Sound = старыйВид.Sound;
            // When a real-time view becomes an archive view, a video source filter is added for
            // each cell.
            if (старыйВид.вРеальномВремени && !новыйВид.вРеальномВремени)
                дописатьФильтрыВАрхивныйВид(новыйВид);

            viewsTree.AddChild(new ViewsTree.ViewObject(новыйВид));
        }

        private static void дописатьФильтрыВАрхивныйВид(ВидType view)
        {
            foreach (var cell in view.Cells)
            {
                // Each filter pairs a video marker for the cell's host and source with the value
                // 1.
                view.Filters.Value.Add(Tuple.Create(new МаркерИсточника(cell.host, cell.source, ТипИсточникаEnum.video), 1));
            }
        }

        public override void ReplaceView(ВидType старыйВид, ВидType новыйВид)
        {
            var node = this.viewsTree.AsEnumerable().FirstOrDefault(view =>
            {
                var viewObject = view.Data as ViewsTree.ViewObject;
                return viewObject != null && viewObject.View == старыйВид;
            });
            if (node != null)
            {
                node.Data = new ViewsTree.ViewObject(новыйВид) { UI = node.Data.UI, MenuItem = node.Data.MenuItem };
                // Filters are added only when a node for the old view was found.
                if (старыйВид.вРеальномВремени && !новыйВид.вРеальномВремени)
                    дописатьФильтрыВАрхивныйВид(новыйВид);
            }
        }

        /// <summary>The view's sound is its ВидType.Sound (what the serializer keeps).</summary>
        public override bool GetSoundAttributes(string view_name, out Host host, out int source)
        {
            var sound = GetViewAttributes(view_name)?.Sound;
            host = sound?.Item1;
            // A missing view or sound yields a null host, source -1 and a false result.
            source = sound?.Item2 ?? -1;
            return sound != null;
        }

        public override void SetSound(string view_name, Host host, int source)
        {
            // Unknown view names are ignored.
            var view = GetViewAttributes(view_name);
            if (view != null)
                view.Sound = Tuple.Create(host, source);
        }

        public override void RemoveSound(string view_name)
        {
            var view = GetViewAttributes(view_name);
            if (view != null)
                view.Sound = null;
        }

        public override ReadOnlyCollection<ВидType> GetViewList(bool вошлиАнонимно)
        {
            // Lists views in tree walk order; the anonymous-login flag is not used.
            return viewsTree.AsEnumerable<ViewsTree.ViewObject>().Select(view => view.View).ToList().AsReadOnly();
        }

        public override int ИндексКнопкиПереключенияВидов
        {
            get
            {
                // The value is kept on the favorites views, not on this project.
                return this.favoritesViews.ChangeViewOnTimerButtonIndex;
            }
            set
            {
                this.favoritesViews.ChangeViewOnTimerButtonIndex = value;
            }
        }
    }
}
