/*
 * A tree view that lets several sibling nodes be selected at once. It keeps its own list of them
 * beside the control's single SelectedNode and marks them by painting node colours. OnBeforeSelect
 * decides from the modifier keys: a plain click resets to one node, Ctrl toggles a node, and Shift
 * adds the run of siblings up to the clicked node. Three flags let the Ctrl path move SelectedNode
 * itself, then cancel the next selection and the label edit that follows. Mouse handlers feed
 * clicks on the current node and right-clicks back into the same logic.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using MyMenu;

namespace prinoVia
{
	/// <summary>
	/// описывает дерево с возможностью множественного выбора узлов
	/// </summary>
	public class MultiSelectTreeView: TreeViewWithDecorators
    {
        /// <summary>
        /// Becomes ContextMenu when the right button goes down over empty space, and then stays set
        /// as the control's ContextMenu.
        /// </summary>
        private ContextMenu defaultContextMenu;
        private System.ComponentModel.Container components;
        /// <summary>
        /// контекстное меню, которое показывается при щелчке правой кнопкой мыши вне узла.
        /// </summary>
        public ContextMenu DefaultContextMenu
        {
            get { return defaultContextMenu; }
            set { defaultContextMenu = value; }
        }
        private List<TreeNode> списокВыделенныхУзлов = new List<TreeNode>();
        /// <summary>
        /// перечень выделенных в дереве узлов.
        /// </summary>
        public ICollection<TreeNode> SelectedNodes
        {
            // The live list is returned, so callers who add or remove through it skip the colour
            // changes the other methods make.
            get { return списокВыделенныхУзлов; }
        }

        /// <summary>
        /// инициализирует экземпляр класса.
        /// </summary>
        public MultiSelectTreeView()
        {
            InitializeComponent();
            LabelEdit = true;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// инициализирует функциональные свойства и компоненты управления.
        /// </summary>
        private void InitializeComponent()
        {
            #region Имена свойств, по умолчанию установленные в конструкторе
            HideSelection = false;
            #endregion
            components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// True only while the Ctrl path assigns SelectedNode itself, so the BeforeSelect that this
        /// assignment raises passes through untouched.
        /// </summary>
        private bool мыВыделяем;
        /// <summary>
        /// One-shot flag: it cancels the next BeforeSelect after the Ctrl path moved SelectedNode,
        /// then hands over to игнорироватьРедактирование.
        /// </summary>
        private bool игнорироватьВыделение;
        private bool игнорироватьРедактирование;

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            // Cancels exactly one edit and clears the flag, so later edits go ahead normally.
            if (игнорироватьРедактирование)
            {
                e.CancelEdit = true;
                игнорироватьРедактирование = false;
            }
            base.OnBeforeLabelEdit (e);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Returning here also skips base.OnBeforeSelect, so BeforeSelect subscribers get no
            // event for the internal reassignment.
            if (мыВыделяем) return;

            if (игнорироватьВыделение)
            {
                игнорироватьВыделение = false;
                игнорироватьРедактирование = true;
                e.Cancel = true;
                return;
            }

            if (e.Node == null) //щелчок на пустом месте внизу treeview
            {
                убратьВыделениеИОчиститьСписок();
                return;
            }

            // Resets to a one-node selection when nothing is selected yet, when neither Ctrl nor
            // Shift is held, or when the clicked node has a different parent. A Ctrl-click in
            // another branch therefore acts like a plain click.
            if (SelectedNode == null ||
                (((Control.ModifierKeys & Keys.Control) == 0) &&
                 ((Control.ModifierKeys & Keys.Shift) == 0)) ||
                e.Node.Parent != SelectedNode.Parent)
            {
                убратьВыделениеИОчиститьСписок();
                
                списокВыделенныхУзлов.Add (e.Node);
                e.Node.BackColor = SystemColors.Highlight;
                e.Node.ForeColor = SystemColors.HighlightText;
            }
            else // we have a valid SelectedNode object
            {
                // выделение узла в списке выделенных, если он не там.
                if(!списокВыделенныхУзлов.Contains(SelectedNode))
                {
                    списокВыделенныхУзлов.Add (SelectedNode);
                    SelectedNode.BackColor = SystemColors.Highlight;
                    SelectedNode.ForeColor = SystemColors.HighlightText;
                }
            
                // Если нажата клавиша Control...
                if((Control.ModifierKeys & Keys.Control) != 0)
                {
                    обработатьВариантControl(e.Node, e);
                }
                    // Если нажата клавиша Shift...
                else if((Control.ModifierKeys & Keys.Shift) != 0)
                {
                    обработатьВариантShift(e.Node);
                }
            }
            base.OnBeforeSelect(e);
        }
        
        private void обработатьВариантControl(TreeNode узел, System.ComponentModel.CancelEventArgs e)
        {
            if(!списокВыделенныхУзлов.Contains(узел))
            {
                списокВыделенныхУзлов.Add(узел);
                узел.BackColor = SystemColors.Highlight;
                узел.ForeColor = SystemColors.HighlightText;
            }
            else
            {
                списокВыделенныхУзлов.Remove(узел);
                узел.BackColor = BackColor;
                узел.ForeColor = ForeColor;

                // If the removed node was SelectedNode and other nodes remain, selection moves to
                // the first remaining node: мыВыделяем lets that change through and
                // игнорироватьВыделение arms the one-shot cancel. If none remain, the node is put
                // back in the list.
                if (узел == SelectedNode)
                {
                    if(списокВыделенныхУзлов.Count > 0)
                    {
                        мыВыделяем = true;
                        SelectedNode = списокВыделенныхУзлов[0];
                        мыВыделяем = false;

                        игнорироватьВыделение = true;
                    }
                    else
                        списокВыделенныхУзлов.Add(узел);
                }

                // The click is cancelled, so AfterSelect is raised by hand to let listeners see
                // the node that was toggled.
                e.Cancel = true;
                OnAfterSelect(new TreeViewEventArgs(узел));
            }
        }

        private void обработатьВариантShift( TreeNode узел)
        {		
            TreeNode парнийУзел = SelectedNode;
            if (парнийУзел == null) return;
            
            // Walks one sibling at a time from SelectedNode towards узел by Index. Example: with
            // SelectedNode at 2, a click at 5 adds 3, 4 and 5. A later click at 3, starting from
            // 5, meets 4, which is already listed, so node 5 is dropped, leaving 2, 3 and 4.
            while(парнийУзел != узел)
            {
                if(узел.Index > парнийУзел.Index)
                    парнийУзел = парнийУзел.NextNode;
                else
                    парнийУзел = парнийУзел.PrevNode;
								
                if(!списокВыделенныхУзлов.Contains(парнийУзел))
                {
                    списокВыделенныхУзлов.Add(парнийУзел);
                    парнийУзел.BackColor = SystemColors.Highlight;
                    парнийУзел.ForeColor = SystemColors.HighlightText;
                }
                else if (SelectedNode != null)
                {
                    списокВыделенныхУзлов.Remove(SelectedNode);
                    SelectedNode.BackColor = BackColor;
                    SelectedNode.ForeColor = ForeColor;
                }
            }
        }
        
        /// <summary>
        /// убрать выделение и удалить узел из перечня выделенных в дереве.
        /// </summary>
        public void убратьВыделение(TreeNode node)
        {
            // When called off the UI thread, the work is queued with BeginInvoke and the method
            // returns before it runs.
            if(InvokeRequired)
            {
                BeginInvoke(new убратьВыделениеInvoke(убратьВыделение), new object[]{node});
                return;
            }
            
            if (!списокВыделенныхУзлов.Contains(node))
                return;

            node.BackColor = BackColor;
            node.ForeColor = ForeColor;

            if (SelectedNode == node)
                SelectedNode = null;
            списокВыделенныхУзлов.Remove(node);
        }
        private delegate void убратьВыделениеInvoke(TreeNode node);

        /// <summary>
        /// убрать выделение и очистить перечень выделенных в дереве.
        /// </summary>
        public void убратьВыделениеИОчиститьСписок()
        {			
            if(InvokeRequired)
            {
                BeginInvoke(new убратьВыделениеИОчиститьСписокInvoke(убратьВыделениеИОчиститьСписок));
                return;
            }

            // SelectedNode is left as it is; only the colours and the list are reset.
            foreach(TreeNode объТreeNode in списокВыделенныхУзлов)
            {
                объТreeNode.BackColor = BackColor;
                объТreeNode.ForeColor = ForeColor;
            }
            списокВыделенныхУзлов.Clear();
        }
        private delegate void убратьВыделениеИОчиститьСписокInvoke();

        protected override void OnLostFocus(EventArgs e)
        {
            // Меняем фон на 'серый' при потере фокуса.
            foreach(TreeNode объТreeNode in списокВыделенныхУзлов)
            {
                объТreeNode.BackColor = SystemColors.Control;
                объТreeNode.ForeColor = ForeColor;
            }
            base.OnLostFocus(e);
        }
        
        protected override void OnGotFocus(EventArgs e)
        {
            // Меняем фон на 'цветной' при получении фокуса.
            foreach(TreeNode объТreeNode in списокВыделенныхУзлов)
            {
                объТreeNode.BackColor = SystemColors.Highlight;
                объТreeNode.ForeColor = SystemColors.HighlightText;
            }
        }
        
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Left)
            {
                TreeNode node = GetNodeAt (e.X, e.Y);
                // A click on the node that is already SelectedNode changes no selection, so the
                // selection logic is run by hand. With no node under the pointer and nothing
                // selected, both sides are null, which clears the list.
                if (node == SelectedNode)
                {
                    var ev = new TreeViewCancelEventArgs(node, false, TreeViewAction.Unknown);
                    OnBeforeSelect (ev);
                    if(!ev.Cancel) 
                        OnAfterSelect (new TreeViewEventArgs (node,TreeViewAction.Unknown));
                }
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = GetNodeAt (e.X, e.Y);
                if (node == null)
                {
                    ContextMenu = defaultContextMenu;
                    return;
                }

                // A right-click on an unlisted node selects it through OnBeforeSelect, so the
                // modifier rules apply; on a listed node the multi-selection is kept.
                if(!списокВыделенныхУзлов.Contains(node))
                    SelectedNode = node;
            }
            base.OnMouseDown(e);
        }
    }
}
