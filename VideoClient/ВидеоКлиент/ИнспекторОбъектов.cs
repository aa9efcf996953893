/*
 * Shows a multi-select tree of IОбъектВДереве nodes beside a PropertyGrid. The grid shows either
 * each selected object's live counterpart (ОбъектВРеале) or its player counterpart
 * (ОбъектВПлеере), chosen by ВключенАрхивныйВид. Nodes arrive through the IPresenter calls:
 * создатьОтображение builds a node and stores it in the object's УправлениеОтображением under this
 * inspector, and добавитьОбъектВДерево places it at the root or under its parent; each is posted
 * to the UI thread with BeginInvoke. Tree selection flows through деревоОбъектов_AfterSelect into
 * показатьСвойства, which wraps every object in ОбъектСоСлужбами carrying the shared site before
 * the grid receives it. Grid refreshes are throttled by the refresh action, and
 * обновитьПанельСвойств reselects the previously chosen row by its label path afterwards. The
 * control also merges context menus across the selection, reorders root nodes by drag and drop,
 * and renames objects through label editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Forms;
using commonUtils;
using MyMenu;
using prinoVia;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI;
using ВидеоКлиент.utils;
using Button = System.Windows.Forms.Button;
using Debug = System.Diagnostics.Debug;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using MessageBox = System.Windows.Forms.MessageBox;
using Panel = System.Windows.Forms.Panel;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ВидеоКлиент
{
	/// <summary>
	/// Object inspector: a tree of objects and a property grid for the selected ones.
	/// </summary>
	public class ИнспекторОбъектов : UserControl, IMessageFilter, UI.IPresenter, IObjectsInspector
	{
		/// <summary>
		/// Throttled action that runs обновитьПанельСвойств. It starts at 500 ms, and
		/// обновитьПанельСвойств replaces it with a longer interval when a grid refresh turns out
		/// slow. Grid updates made in показатьСвойства and панельСвойств_Click run inside its
		/// Capture scope.
		/// </summary>
		private FrequentlyDoingAction refresh;
		private MultiSelectTreeView деревоОбъектов;
		private System.Windows.Forms.ImageList imageList;
		private Panel panel_TreeView;
		protected PropertyGrid панельСвойств;
		private Splitter разделительИнспектораОбъектов;
		private Panel панель_Комманд;
		private utils.ПанельКомманд панельКомманд;
		private IContainer components;
		private bool новаяСтратегияПеретаскивания;
		/// <summary>
		/// Site over serviceContainer, handed to the property grid and to any shown component that
		/// has no site yet (see вОболочке), so both resolve the services added with добавитьСервис.
		/// </summary>
		private MySite site;

		/// <summary>
		/// Sized to the tree's item height. It is disposed when the handle is destroyed, not in
		/// Dispose.
		/// </summary>
		private readonly DecoratorsDrawHelper decoratorsDrawHelper;
		private Splitter splitterBetweenTrees;
		private TreeViewPresenterUI treeViewUserDefined;
		/// <summary>
		/// Throttles отметитьВДеревеInternal with the object to mark (50 ms and 300 ms settings),
		/// so отметитьВДереве callers do not touch the tree directly.
		/// </summary>
		private FrequentlyDoingAction<IОбъектВДереве> отметитьВДеревеAction;

		/// <summary>
		/// Получить иконку по типу устройства
		/// </summary>
		/// <param name="тип"></param>
		/// <returns></returns>
		public static int получитьИконкуПоТипу(ТипИсточникаEnum тип)
		{
			switch (тип)
			{
				case ТипИсточникаEnum.Сервер:
					return 0;
				case ТипИсточникаEnum.Камера:
					return 1;
				case ТипИсточникаEnum.Проекция:
					return 2;
				case ТипИсточникаEnum.Тюнер:
					return 6;
				case ТипИсточникаEnum.МодульСенсоров:
					return 10;
				case ТипИсточникаEnum.Реле:
					return 12;
				case ТипИсточникаEnum.ДвижениеПоВидео:
				case ТипИсточникаEnum.СобытиеПотери:
				case ТипИсточникаEnum.Эвм:
				case ТипИсточникаEnum.ПриёмникСигналаТревоги:
				case ТипИсточникаEnum.ДискретныйВход:
					return 13;

				case ТипИсточникаEnum.Лицо:
					return 21;
				case ТипИсточникаEnum.ГосНомер:
					return 20;
				case ТипИсточникаEnum.ChromaKey:
					return 22;
				case ТипИсточникаEnum.ПанотическийКлиент:
					return 23;
				case ТипИсточникаEnum.Микшер:
					return 34;
				case ТипИсточникаEnum.Компас:
					return 35;
                case ТипИсточникаEnum.РегисторВидеоStorm:
					return 46;
				default:
					return 47;
			}
		}

		/// <summary>
		/// Raised by отметитьВДеревеInternal with a one-element array; InitUILogic subscribes the
		/// user-defined tree's presenter to it.
		/// </summary>
		public event Action<IEnumerable<IОбъектВДереве>> OnSelectObjects;

		public ИнспекторОбъектов()
		{
			// Must run first: every following line uses controls that it creates (imageList,
			// деревоОбъектов, панель_Комманд, панельСвойств).
			InitializeComponent();
			this.refresh = new FrequentlyDoingAction(TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(500), обновитьПанельСвойств, this);
			отметитьВДеревеAction = new FrequentlyDoingAction<IОбъектВДереве>(TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(300), отметитьВДеревеInternal, this);
			// WinForms drag-and-drop registration needs an STA thread, so under an MTA thread the
			// tree simply does not accept drops instead of failing.
			bool allowDrop = Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA;
			деревоОбъектов.AllowDrop = allowDrop;
			панельКомманд = new ПанельКомманд(панель_Комманд);

			decoratorsDrawHelper = new DecoratorsDrawHelper(imageList, деревоОбъектов.ItemHeight);

			// The container must exist before the site built on it. The three services added below
			// are then reachable from objects shown in the grid through that site.
			serviceContainer = new ServiceContainer();
			site = new MySite(serviceContainer);
			панельСвойств.Site = site;
			PropertiesManager = new PropertiesManager();
			AdditionalContextMenuCommandManager = new AdditionalContextMenuCommandManager();
			добавитьСервис(typeof (PropertiesManager), PropertiesManager);

			добавитьСервис(typeof (ImageList), imageList);
			добавитьСервис(typeof (IObjectsInspector), this);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			// The filter feeds PreFilterMessage only while the handle exists; OnHandleDestroyed
			// removes it again.
			Application.AddMessageFilter(this);
			base.OnHandleCreated(e);
		}
		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			Application.RemoveMessageFilter(this);
			decoratorsDrawHelper.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ИнспекторОбъектов));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.panel_TreeView = new System.Windows.Forms.Panel();
			this.деревоОбъектов = new prinoVia.MultiSelectTreeView();
			this.splitterBetweenTrees = new System.Windows.Forms.Splitter();
			this.treeViewUserDefined = new TreeViewPresenterUI();
			this.разделительИнспектораОбъектов = new System.Windows.Forms.Splitter();
			this.панельСвойств = new System.Windows.Forms.PropertyGrid();
			this.панель_Комманд = new System.Windows.Forms.Panel();
			this.panel_TreeView.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Empty;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			this.imageList.Images.SetKeyName(11, "");
			this.imageList.Images.SetKeyName(12, "");
			this.imageList.Images.SetKeyName(13, "");
			this.imageList.Images.SetKeyName(14, "");
			this.imageList.Images.SetKeyName(15, "");
			this.imageList.Images.SetKeyName(16, "");
			this.imageList.Images.SetKeyName(17, "");
			this.imageList.Images.SetKeyName(18, "");
			this.imageList.Images.SetKeyName(19, "");
			this.imageList.Images.SetKeyName(20, "");
			this.imageList.Images.SetKeyName(21, "");
			this.imageList.Images.SetKeyName(22, "");
			this.imageList.Images.SetKeyName(23, "");
			this.imageList.Images.SetKeyName(24, "");
			this.imageList.Images.SetKeyName(25, "");
			this.imageList.Images.SetKeyName(26, "");
			this.imageList.Images.SetKeyName(27, "");
			this.imageList.Images.SetKeyName(28, "");
			this.imageList.Images.SetKeyName(29, "");
			this.imageList.Images.SetKeyName(30, "");
			this.imageList.Images.SetKeyName(31, "");
			this.imageList.Images.SetKeyName(32, "");
			this.imageList.Images.SetKeyName(33, "");
			this.imageList.Images.SetKeyName(34, "");
			this.imageList.Images.SetKeyName(35, "");
			this.imageList.Images.SetKeyName(36, "");
			this.imageList.Images.SetKeyName(37, "");
			this.imageList.Images.SetKeyName(38, "");
			this.imageList.Images.SetKeyName(39, "");
			this.imageList.Images.SetKeyName(40, "");
			this.imageList.Images.SetKeyName(41, "");
			this.imageList.Images.SetKeyName(42, "");
			this.imageList.Images.SetKeyName(43, "");
			this.imageList.Images.SetKeyName(44, "");
			this.imageList.Images.SetKeyName(45, "");
			this.imageList.Images.SetKeyName(46, "");
			this.imageList.Images.SetKeyName(47, "");
			this.imageList.Images.SetKeyName(48, "");
			this.imageList.Images.SetKeyName(49, "");
			this.imageList.Images.SetKeyName(50, "");
			this.imageList.Images.SetKeyName(51, "");
			this.imageList.Images.SetKeyName(52, "");
			this.imageList.Images.SetKeyName(53, "");
			this.imageList.Images.SetKeyName(54, "TunelledDecorator.ico");
			this.imageList.Images.SetKeyName(55, "1484241529_information-balloon_basic_blue.ico");
			// 
			// panel_TreeView
			// 
			this.panel_TreeView.Controls.Add(this.деревоОбъектов);
			this.panel_TreeView.Controls.Add(this.splitterBetweenTrees);
			this.panel_TreeView.Controls.Add(this.treeViewUserDefined);
			this.panel_TreeView.Controls.Add(this.разделительИнспектораОбъектов);
			this.panel_TreeView.Controls.Add(this.панельСвойств);
			resources.ApplyResources(this.panel_TreeView, "panel_TreeView");
			this.panel_TreeView.Name = "panel_TreeView";
			// 
			// деревоОбъектов
			// 
			this.деревоОбъектов.DefaultContextMenu = null;
			resources.ApplyResources(this.деревоОбъектов, "деревоОбъектов");
			this.деревоОбъектов.FullRowSelect = true;
			this.деревоОбъектов.HideSelection = false;
			this.деревоОбъектов.ImageList = this.imageList;
			this.деревоОбъектов.ItemHeight = 16;
			this.деревоОбъектов.LabelEdit = true;
			this.деревоОбъектов.Name = "деревоОбъектов";
			this.деревоОбъектов.DecorateNode += new MyMenu.TreeViewWithDecorators.DrawNodeHandler(this.деревоОбъектов_DecorateNode);
			this.деревоОбъектов.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.деревоОбъектов_BeforeLabelEdit);
			this.деревоОбъектов.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.деревоОбъектов_AfterLabelEdit);
			this.деревоОбъектов.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.деревоОбъектов_ItemDrag);
			this.деревоОбъектов.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.деревоОбъектов_AfterSelect);
			this.деревоОбъектов.DragDrop += new System.Windows.Forms.DragEventHandler(this.деревоОбъектов_DragDrop);
			this.деревоОбъектов.DragEnter += new System.Windows.Forms.DragEventHandler(this.деревоОбъектов_DragEnter);
			this.деревоОбъектов.DoubleClick += деревоОбъектов_DoubleClick;
			this.деревоОбъектов.MouseDown += new System.Windows.Forms.MouseEventHandler(this.деревоОбъектов_MouseDown);
			// 
			// splitterBetweenTrees
			// 
			this.splitterBetweenTrees.BackColor = System.Drawing.SystemColors.InactiveCaption;
			resources.ApplyResources(this.splitterBetweenTrees, "splitterBetweenTrees");
			this.splitterBetweenTrees.Name = "splitterBetweenTrees";
			this.splitterBetweenTrees.TabStop = false;
			// 
			// treeViewUserDefined
			// 
			resources.ApplyResources(this.treeViewUserDefined, "treeViewUserDefined");
			this.treeViewUserDefined.Name = "treeViewUserDefined";
			// 
			// разделительИнспектораОбъектов
			// 
			this.разделительИнспектораОбъектов.BackColor = System.Drawing.SystemColors.Control;
			this.разделительИнспектораОбъектов.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.разделительИнспектораОбъектов, "разделительИнспектораОбъектов");
			this.разделительИнспектораОбъектов.Name = "разделительИнспектораОбъектов";
			this.разделительИнспектораОбъектов.TabStop = false;
			this.разделительИнспектораОбъектов.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.разделительИнспектораОбъектов_SplitterMoved);
			// 
			// панельСвойств
			// 
			this.панельСвойств.CommandsBackColor = System.Drawing.SystemColors.AppWorkspace;
			resources.ApplyResources(this.панельСвойств, "панельСвойств");
			this.панельСвойств.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.панельСвойств.Name = "панельСвойств";
			this.панельСвойств.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.панельСвойств.ToolbarVisible = false;
			this.панельСвойств.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.панельСвойств_SelectedGridItemChanged);
			this.панельСвойств.SelectedObjectsChanged += new System.EventHandler(this.панельСвойств_SelectedObjectsChanged);
			this.панельСвойств.Click += new System.EventHandler(this.панельСвойств_Click);
			// 
			// панель_Комманд
			// 
			this.панель_Комманд.BackColor = System.Drawing.SystemColors.Control;
			this.панель_Комманд.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.панель_Комманд, "панель_Комманд");
			this.панель_Комманд.Name = "панель_Комманд";
			// 
			// ИнспекторОбъектов
			// 
			this.Controls.Add(this.панель_Комманд);
			this.Controls.Add(this.panel_TreeView);
			this.Name = "ИнспекторОбъектов";
			resources.ApplyResources(this, "$this");
			this.Resize += new System.EventHandler(this.ИнспекторОбъектов_Resize);
			this.panel_TreeView.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// ServiceContainer.AddService throws if a service of the same type is already registered,
		/// so each type can be added once.
		/// </summary>
		public void добавитьСервис(Type serviceType, Object service)
		{
			serviceContainer.AddService(serviceType, service);
		}

		/// <summary>
		/// Starts label editing on the first selected node, if any and if it is not already being
		/// edited. деревоОбъектов_BeforeLabelEdit can still cancel the edit.
		/// </summary>
		public void переименоватьВыбранныйОбъект(IОбъектВДереве объект)
		{
			var node = SelectedObject;
			if (node == null)
				return;
			if (node.IsEditing)
				return;
			node.BeginEdit();
		}
		public void отметитьВДереве(IОбъектВДереве объект)
		{
			// Goes through the throttled action, so the tree selection changes when that action
			// runs rather than during this call.
			отметитьВДеревеAction.DoAction(объект);
		}
		/// <summary>Selects in the tree the object that the marker names (its node carries it).</summary>
		public void ПоказатьЭлементВДереве(МаркерИсточника маркер)
		{
			// Searches the whole tree, roots and descendants, and selects the first match through
			// the same throttled path as отметитьВДереве.
			var объект = найтиВУзлах(деревоОбъектов.Nodes, маркер);
			if (объект != null)
				отметитьВДереве(объект);
		}

		/// <summary>
		/// Depth-first, pre-order: a node is tested before its children, and the first node whose
		/// tag is an IОбъектВДереве with an equal marker wins. A tag that is not an
		/// IОбъектСМаркером compares as a null marker.
		/// </summary>
		private static IОбъектВДереве найтиВУзлах(TreeNodeCollection узлы, МаркерИсточника маркер)
		{
			foreach (TreeNode узел in узлы)
			{
				if (узел.Tag is IОбъектВДереве объект && Equals((узел.Tag as IОбъектСМаркером)?.Маркер, маркер))
					return объект;
				var найден = найтиВУзлах(узел.Nodes, маркер);
				if (найден != null)
					return найден;
			}
			return null;
		}

		/// <summary>
		/// A null object clears the tree selection, the multi-select list and the grid. An object
		/// with no display is ignored.
		/// </summary>
		public void отметитьВДеревеInternal(IОбъектВДереве объект)
		{
			if (объект == null)
			{
				деревоОбъектов.SelectedNode = null;
				деревоОбъектов.убратьВыделениеИОчиститьСписок();
				панельСвойств.SelectedObject = null;
				return;
			}
			if (объект.управлениеОтображением == null)
				return;
			var node = (TreeNode)объект.управлениеОтображением.GetUIObject(this);
			// Assigning SelectedNode only when it differs avoids raising AfterSelect again for a
			// node that is already selected.
			if (деревоОбъектов.SelectedNode != node)
				деревоОбъектов.SelectedNode = node;
			try
			{
				// Errors from EnsureVisible are ignored, so the selection event below is still
				// raised.
				node.EnsureVisible();
			}
			catch { }
			if (OnSelectObjects != null)
				OnSelectObjects(new[] { объект });
		}

		private bool включенАрхивныйВид;
		public bool ВключенАрхивныйВид
		{
			get { return включенАрхивныйВид; }
			// Changing the mode re-shows the grid and re-renders every node for the other
			// counterpart. Unchanged values return at once.
			set
			{
				if (ВключенАрхивныйВид == value)
					return;
				включенАрхивныйВид = value;
				try
				{
					// Grid-row notifications are switched off during the reset. The finally block
					// sets the event to the handlers of _СменаАктивногоЭлементаВПанелиСвойств, so
					// handlers added directly to this event are replaced at that point.
					СменаАктивногоЭлементаВПанелиСвойств = null;
					// The grid lets go of its object first (it is shown again below): Mono's grid re-sorts the rows it
					// holds, finds a category by the label of a row, and a camera in the player's row "Изображение"
					// (category "Изображение") becomes its own parent, which ends in a stack overflow.
					панельСвойств.SelectedObject = null;
					// The archive view shows rows unsorted; the live view shows them by category.
					if (ВключенАрхивныйВид)
						панельСвойств.PropertySort = PropertySort.NoSort;
					else
						панельСвойств.PropertySort = PropertySort.Categorized;
				}
				catch
				{
				}
				finally
				{
					СменаАктивногоЭлементаВПанелиСвойств = _СменаАктивногоЭлементаВПанелиСвойств;
				}
				// A fake AfterSelect re-shows the current selection in the new mode and notifies
				// СменаАктивногоЭлементаВДеревеОбъектов.
				деревоОбъектов_AfterSelect(деревоОбъектов, new TreeViewEventArgs(null));
				foreach (TreeNode node in this.деревоОбъектов.Nodes)
				{
					рекурсивнаяНастройкаОтображения(node);
				}
			}
		}
		/// <summary>
		/// For each node, switches to the counterpart of the current mode, updates its icon and
		/// text, and re-tags the counterpart's own display node when that node still holds another
		/// object. It then recurses into the children.
		/// </summary>
		private void рекурсивнаяНастройкаОтображения(TreeNode node)
		{
			IОбъектВДереве объект = (IОбъектВДереве)node.Tag;
			if (ВключенАрхивныйВид)
				объект = объект.ОбъектВПлеере;
			else
				объект = объект.ОбъектВРеале;
			настроитьОтображение(объект, node);
			подновитьТэгЕслиНужно(объект);
			foreach (TreeNode child in node.Nodes)
			{
				рекурсивнаяНастройкаОтображения(child);
			}
		}

		/// <summary>
		/// May be called from any thread; it re-posts itself to the grid's thread. Each object is
		/// mapped to its counterpart for the current mode and wrapped before the grid receives the
		/// array.
		/// </summary>
		protected virtual void показатьСвойства(ICollection<IОбъектВДереве> objects)
		{
			if (панельСвойств.InvokeRequired)
			{
				панельСвойств.BeginInvoke((Action<ICollection<IОбъектВДереве>>)показатьСвойства, objects);
				return;
			}

			using (refresh.Capture())
			{
				панельСвойств.SelectedObjects = objects
													.Select(obj => ВключенАрхивныйВид ? obj.ОбъектВПлеере : obj.ОбъектВРеале)
													.Select(вОболочке)
													.ToArray();
			}
		}
		
		/// <summary>
		/// Single-node form: a null node clears the grid; otherwise the node's tag is shown as its
		/// counterpart, wrapped like the collection form.
		/// </summary>
		protected virtual void показатьСвойства(TreeNode node)
		{
			if (node == null)
			{
				панельСвойств.SelectedObject = null;
				return;
			}
			if (ВключенАрхивныйВид)
				панельСвойств.SelectedObject = вОболочке(((IОбъектВДереве)node.Tag).ОбъектВПлеере);
			else
				панельСвойств.SelectedObject = вОболочке(((IОбъектВДереве)node.Tag).ОбъектВРеале);
		}

		/// <summary>
		/// The object as the grid gets it: with the inspector's services, in the shell and, as Mono's
		/// grid puts the object itself in the shell's place, on the object too (see ОбъектСоСлужбами).
		/// </summary>
		private object вОболочке(object объект)
		{
			// A component gets the inspector's site only if it has none, so an existing site is
			// kept. A null object yields null, not an empty wrapper.
			if (объект is IComponent компонент && компонент.Site == null)
				компонент.Site = site;
			return объект == null ? null : new ОбъектСоСлужбами(объект, site);
		}
		/// <summary>
		/// No selection clears the grid. One selection goes through the node form, and several go
		/// through the collection form. The event carries the unwrapped object, or an array of
		/// unwrapped objects, with the Refresh action.
		/// </summary>
		private void деревоОбъектов_AfterSelect(Object sender, TreeViewEventArgs e)
		{
			object panelObject;
			var selectedObjects = SelectedObjects;
			if (selectedObjects.Count == 0)
			{
				панельСвойств.SelectedObject = null;
				return;
			}
			if (selectedObjects.Count == 1)
			{
				// The single case shows деревоОбъектов.SelectedNode, not the element of
				// SelectedObjects.
				показатьСвойства(деревоОбъектов.SelectedNode);
				panelObject = ОбъектСоСлужбами.Снять(панельСвойств.SelectedObject);
			}
			else
			{
				показатьСвойства(selectedObjects);
				panelObject = панельСвойств.SelectedObjects.Select(ОбъектСоСлужбами.Снять).ToArray();
			}

			if (СменаАктивногоЭлементаВДеревеОбъектов != null)
				СменаАктивногоЭлементаВДеревеОбъектов(деревоОбъектов, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, panelObject));
		}

		private TreeNode new_TreeNode(string title, string tooltip)
		{
			// New nodes copy the tree's colours; the tooltip is whatever the caller passes.
			var treeNode = new TreeNode(title);
			treeNode.BackColor = деревоОбъектов.BackColor;
			treeNode.ForeColor = деревоОбъектов.ForeColor;
			treeNode.ToolTipText = tooltip;
			return treeNode;
		}
		/// <summary>
		/// Происходит когда изменяется выделенный в панели свойств грид
		/// </summary>
		public event SelectedGridItemChangedEventHandler СменаАктивногоЭлементаВПанелиСвойств;
		/// <summary>
		/// Происходит на самом последнем делегате для "СменаАктивногоЭлементаВПанелиСвойств"
		/// без этого, он пытается DockTitle перерисовать во время перерисовки панельСвойств и
		/// получает рекурсию
		/// </summary>
		public event SelectedGridItemChangedEventHandler _СменаАктивногоЭлементаВПанелиСвойств;
		/// <summary>
		/// Находится ли панельСвойств в режиме редактора
		/// </summary>
		public bool ПанельСвойствВРежимеРедактора
		{
			// True while an editor child of the grid has focus (see панельСвойствРедактируется).
			get { return панельСвойствРедактируется(панельСвойств);}
		}
		/// <summary>
		/// Происходит когда изменяется выделенный объект в дереве
		/// </summary>
		public event CollectionChangeEventHandler СменаАктивногоЭлементаВДеревеОбъектов;

		public ICollection<IОбъектВДереве> SelectedObjects
		{
			get
			{
				// Builds a new list on each call. Every selected node's tag must be an
				// IОбъектВДереве, or the cast throws.
				return деревоОбъектов.SelectedNodes.Select(node => (IОбъектВДереве)node.Tag).ToList();
			}
		}

		public TreeNodeCollection AllObjects
		{
			get
			{
				return деревоОбъектов.Nodes;
			}
		}
		private TreeNode SelectedObject
		{
			get
			{
				return деревоОбъектов.SelectedNodes.FirstOrDefault();
			}
		}
		/// <summary>
		/// Возвращает или задает выбранный объект
		/// </summary>
		public IОбъектВДереве ВыбранныйОбъект
		{
			// The counterpart, for the current mode, of the first selected node's object; null
			// when nothing is selected.
			get
			{
				if (SelectedObject == null)
					return null;
				var obj = (IОбъектВДереве)SelectedObject.Tag;
				if (!ВключенАрхивныйВид)
					return obj.ОбъектВРеале;
				return obj.ОбъектВПлеере;
			}
		}
		public GridItem SelectedGridItem
		{
			get { return панельСвойств.SelectedGridItem; }
		}
		public PropertiesManager PropertiesManager { get; private set; }
		public AdditionalContextMenuCommandManager AdditionalContextMenuCommandManager { get; private set; }
		/// <summary>
		/// Forwards to the tree; деревоОбъектов_MouseDown replaces this menu on each right-button
		/// press.
		/// </summary>
		public override ContextMenu ContextMenu
		{
			get { return деревоОбъектов.ContextMenu; }
			set { деревоОбъектов.ContextMenu = value; }
		}

		public ContextMenu DefaultContextMenu
		{
			get { return деревоОбъектов.DefaultContextMenu; }
			set { деревоОбъектов.DefaultContextMenu = value; }
		}
		/// <summary>
		/// Checked only when a drag starts from this tree; drops onto it are still handled.
		/// </summary>
		public bool DragNDropEnabled { get; set; } = true;
		/// <summary>
		/// Если тру то стратегия перетаскивания объектов меняет знак когда
		/// курсор мыши над объектом и знак не соответствует типу объекта которых пытаются перетащить
		/// </summary>
		public bool НоваяСтратегияПеретаскивания
		{
			get { return новаяСтратегияПеретаскивания; }
			set { новаяСтратегияПеретаскивания = value; }
		}
		public bool ПанельСвойствВидима
		{
			get { return панельСвойств.Visible; }
			set { панельСвойств.Visible = value; }
		}
		public bool ShowNodeToolTips
		{
			set { деревоОбъектов.ShowNodeToolTips = value; }
		}
		public vi.ILogSystem LogSystem { get; set; }

		public ImageList ImageList
		{
			get { return imageList; }
		}

		public ПанельКомманд ПанельКомманд
		{
			get { return панельКомманд; }
		}

		delegate void удалитьСерверПоТэгуInvoke(IОбъектВДереве сервер);
		/// <summary>
		/// Only top-level nodes are removed: a node that is not in the root collection is left
		/// alone. If the node is selected, the grid lets go of it first, then the node is
		/// deselected and removed. Objects without a display return before any marshalling.
		/// </summary>
		public void удалитьСерверПоТэгу(IОбъектВДереве сервер)
		{
			if (сервер.управлениеОтображением == null) return;
			if (InvokeRequired)
			{
				BeginInvoke(new удалитьСерверПоТэгуInvoke(удалитьСерверПоТэгу), сервер);
				return;
			}
			var node = (TreeNode)сервер.управлениеОтображением.GetUIObject(this);
			if (!деревоОбъектов.Nodes.Contains(node))
				return;
			if (деревоОбъектов.SelectedNode == node)
				панельСвойств.SelectedObject = null;
			деревоОбъектов.убратьВыделение(node);
			деревоОбъектов.Nodes.Remove(node);
		}
		/// <summary>
		/// Compares by reference against the current selection and, on a match, asks for one
		/// throttled Refresh.
		/// </summary>
		private void обновитьВПанелиСвойств(Object obj)
		{
			foreach (var selectedObj in SelectedObjects)
			{
				if (selectedObj == obj)
				{
					Refresh();
					break;
				}
			}
		}
		/// <summary>
		/// Default 2/3: with a 600-pixel-high control, the grid is given 400 pixels by
		/// ИнспекторОбъектов_Resize.
		/// </summary>
		private float отношениеРазмераПанелиСвойств = 2f / 3;
		public float ОтношениеРазмераПанелиСвойств
		{
			get { return отношениеРазмераПанелиСвойств; }
			set
			{
				// Negative or unchanged values are ignored. Any other value is applied at once
				// through the resize handler.
				if (отношениеРазмераПанелиСвойств == value || value < 0)
					return;
				отношениеРазмераПанелиСвойств = value;
				ИнспекторОбъектов_Resize(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Declared without override, so it hides Control.Refresh: code holding this control as a
		/// Control gets the base repaint, not this throttled grid refresh. Exceptions from the
		/// action are discarded.
		/// </summary>
		public void Refresh()
		{
			try
			{
				refresh.DoAction();
			}
			catch { }
		}
		/// <summary>
		/// Selects the dragged node first. Under the old strategy, an IПеретаскиваемыйВДеревеОбъект
		/// drags its TreeNode for reordering inside this tree. Otherwise the counterpart must be an
		/// IУтаскиваемыйОбъект. The new strategy drags it as DragNDropData with Move; the old
		/// strategy requires IУтаскиваемыйВВидОбъект and uses Copy. Any other object starts no
		/// drag.
		/// </summary>
		private void деревоОбъектов_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (DragNDropEnabled == false)
				return;
			деревоОбъектов.SelectedNode = (TreeNode)e.Item;
			IОбъектВДереве iobj = ((IОбъектВДереве)((TreeNode)e.Item).Tag);
			if (iobj is IПеретаскиваемыйВДеревеОбъект && !НоваяСтратегияПеретаскивания)
			{
				DoDragDrop(e.Item, DragDropEffects.Move);
				return;
			}
			if (ВключенАрхивныйВид)
				iobj = iobj.ОбъектВПлеере;
			else
				iobj = iobj.ОбъектВРеале;
			if (!(iobj is IУтаскиваемыйОбъект))
				return;
			if (НоваяСтратегияПеретаскивания)
			{
				DoDragDrop(new DragNDropData(iobj, this), DragDropEffects.Move);
				return;
			}
			if (iobj is IУтаскиваемыйВВидОбъект)
			{
				DoDragDrop(new DragNDropData(iobj, this), DragDropEffects.Copy);
				return;
			}
		}
		private void панельСвойств_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
		{
			if (СменаАктивногоЭлементаВПанелиСвойств != null)
				СменаАктивногоЭлементаВПанелиСвойств(sender, e);
		}
		/// <summary>
		/// The grid counts as editing when it has an active control and that control is not the
		/// internal row view, matched by its full type name; that is, an editor inside the grid has
		/// focus.
		/// </summary>
		public static bool панельСвойствРедактируется(PropertyGrid панельСвойств)
		{
			Control activeControl = панельСвойств.ActiveControl;
			if (activeControl == null || activeControl.GetType().ToString() == @"System.Windows.Forms.PropertyGridInternal.PropertyGridView")
				return false;
			return true;
		}

		private static bool arrayContainsObject(Array array, Object obj)
		{
			foreach (object tmpObj in array)
			{
				// Grid entries are ОбъектСоСлужбами wrappers, so each is unwrapped before the
				// reference comparison.
				if (ОбъектСоСлужбами.Снять(tmpObj) == obj)
					return true;
			}
			return false;
		}

		delegate void вызовИзменениеСвойствОбъекта(IОбъектВДереве объектВДереве, string свойство);
		/// <summary>
		/// Posted to the UI thread when needed. The change is applied to the counterpart of the
		/// current mode: its node is re-tagged and re-rendered, and the grid is refreshed,
		/// throttled, only if it currently shows that object.
		/// </summary>
		public void ИзменениеСвойствОбъекта(IОбъектВДереве объектВДереве, string свойство)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new вызовИзменениеСвойствОбъекта(ИзменениеСвойствОбъекта), объектВДереве, свойство);
				return;
			}
			if (ВключенАрхивныйВид)
				объектВДереве = объектВДереве.ОбъектВПлеере;
			else
				объектВДереве = объектВДереве.ОбъектВРеале;
			if (объектВДереве.управлениеОтображением == null) // (the counterpart of this view may have none: a storage's player, made after its display)
				return;
			подновитьТэгЕслиНужно(объектВДереве);
			var node = (TreeNode)объектВДереве.управлениеОтображением.GetUIObject(this);
			настроитьОтображение(объектВДереве, node);
			if (arrayContainsObject(панельСвойств.SelectedObjects, объектВДереве))
				refresh.DoAction();
		}

		/// <summary>
		/// A display node still tagged with another object (for example, the other counterpart) is
		/// re-tagged. If the object is selected, the grid is re-shown so it reads the new tag.
		/// </summary>
		private void подновитьТэгЕслиНужно(IОбъектВДереве объектВДереве)
		{
			var obj = объектВДереве.управлениеОтображением;
			if (obj == null) return;
			var node = (TreeNode)obj.GetUIObject(this);
			if (node != null && node.Tag != объектВДереве)
			{
				node.Tag = объектВДереве;
				if (SelectedObjects.Contains(объектВДереве))
					показатьСвойства(SelectedObjects);
			}
		}

		private void обновитьПанельСвойств()
		{
			// Skipped entirely while an editor in the grid is active, so a refresh never
			// interrupts typing.
			if (!панельСвойствРедактируется(панельСвойств))
			{
				панельСвойств.SuspendLayout();
				СменаАктивногоЭлементаВПанелиСвойств = null;
				GridItem выбранныйЭлемент = null;
				bool расширен = false;
				String путь = null;
				try
				{
					// If no row is selected, this throws before путь is set. The catch leaves путь
					// null, and the reselect step below then fails quietly.
					расширен = панельСвойств.SelectedGridItem.Expanded;
					путь = построитьПуть(панельСвойств.SelectedGridItem);
					выбранныйЭлемент = панельСвойств.SelectedGridItem;
				}
				catch { }
				try
				{
					var timer = Stopwatch.StartNew();
					панельСвойств.Refresh();
					timer.Stop();
					// The next interval follows the refresh's own cost, clamped to 500–2000 ms. A
					// 1200 ms refresh gives 1200, which exceeds 500, so refresh becomes a 1450 ms
					// action. A 100 ms refresh clamps to 500, which is not above the current
					// interval, so nothing changes. The interval only grows.
					var interval = Math.Min(2000, Math.Max(500, timer.ElapsedMilliseconds));
					if (interval > refresh.MinInterval.TotalMilliseconds)
					{
						TimeSpan ts = TimeSpan.FromMilliseconds(interval + 250);
						refresh = new FrequentlyDoingAction(ts, ts, обновитьПанельСвойств, this);
					}
				}
				catch (Exception) { }
				// After Refresh the old GridItem may no longer belong to the grid (Mono's grid makes its
				// rows anew and takes an old one without an error: its edit box then stood past the
				// rows, the grid scrolled to its end), so the item is found again by its label path
				// from the root.
				try
				{
					GridItem root = панельСвойств.SelectedGridItem;
					while (root.Parent != null)
						root = root.Parent;
					выбранныйЭлемент = найтиПоПути(путь, root);
					if (выбранныйЭлемент != null)
						выбранныйЭлемент.Select();
				}
				catch { }
				// A row that was expanded before the refresh is expanded again.
				if (расширен && панельСвойств.SelectedGridItem.Expandable && !панельСвойств.SelectedGridItem.Expanded)
					панельСвойств.SelectedGridItem.Expanded = true;
				СменаАктивногоЭлементаВПанелиСвойств = _СменаАктивногоЭлементаВПанелиСвойств;
			}
			панельСвойств.ResumeLayout();
		}
		/// <summary>
		/// Collapses the selected row and each ancestor up to, but not including, the nearest
		/// category. Parent lookups that throw end the walk.
		/// </summary>
		public void выделитьСноваВыбранныеОбъекты()
		{
			GridItem item = панельСвойств.SelectedGridItem;
			while (item != null && item.GridItemType != GridItemType.Category)
			{
				if (item.Expandable && item.Expanded)
					item.Expanded = false;

				GridItem next = null;
				try { next = item.Parent; }
				catch { }
				item = next;
			}
		}
		/// <summary>
		/// Collapses the expanded non-category siblings of item, recursing through those siblings'
		/// children so that deeper expanded rows close too. A null item or a root does nothing.
		/// </summary>
		private static void закрытьЭлементыЭтогоУровня(GridItem item)
		{
			if (item == null || item.Parent == null) return;
			foreach (GridItem child in item.Parent.GridItems)
			{
				if (child == item) continue;
				if (child.Expandable && child.Expanded && child.GridItemType != GridItemType.Category)
				{
					foreach (GridItem childchild in (GridItemCollection)child.GridItems)
						закрытьЭлементыЭтогоУровня(childchild);
					child.Expanded = false;
				}
			}
		}
		/// <summary>
		/// Joins labels from the root down with backslashes. For example, row Width under Size
		/// under category Layout under a root labelled R gives "R\\Layout\\Size\\Width". A label
		/// that itself contains a backslash splits there when the path is read back.
		/// </summary>
		private static string построитьПуть(GridItem item)
		{
			if (item.Parent != null)
				return построитьПуть(item.Parent) + '\\' + item.Label;
			return item.Label;
		}
		/// <summary>
		/// Consumes the path's first segment. If the current item has that label, the rest is
		/// searched from the same item; otherwise the direct children are tried, and a matching
		/// child is expanded before descending. Trace for "R\\Layout\\Size" from root R: R matches
		/// the root, then "Layout\\Size" finds child Layout, expands it and recurses, then Layout
		/// is not "Size", so its child Size is returned. No match gives null.
		/// </summary>
		private static GridItem найтиПоПути(string выбранныйЭлемент, GridItem выбранныйСейчас)
		{
			String следующийЭлемент = null;
			int indx = выбранныйЭлемент.IndexOf('\\');
			if (indx < 0)
			{
				следующийЭлемент = выбранныйЭлемент;
				выбранныйЭлемент = null;
			}
			else
			{
				следующийЭлемент = выбранныйЭлемент.Substring(0, indx);
				выбранныйЭлемент = выбранныйЭлемент.Remove(0, indx + 1);
			}
			if (выбранныйСейчас.Label == следующийЭлемент)
			{
				if (выбранныйЭлемент != null)
					return найтиПоПути(выбранныйЭлемент, выбранныйСейчас);
				return выбранныйСейчас;
			}
			foreach (GridItem child in выбранныйСейчас.GridItems)
			{
				if (child.Label == следующийЭлемент)
				{
					if (выбранныйЭлемент != null)
					{
						if (child.Expandable && !child.Expanded)
							child.Expanded = true;
						return найтиПоПути(выбранныйЭлемент, child);
					}
					return child;
				}
			}
			return null;
		}
		delegate void ПоказатьСвойство(String propertyName);
		/// <summary>
		/// The name is resolved as a path from the grid's root row. A property under a category is
		/// therefore given as "Category\\Name", and a bare name matches only a direct child of the
		/// root. A found row is selected and expanded.
		/// </summary>
		public void показатьСвойство(String propertyName)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ПоказатьСвойство(показатьСвойство), propertyName);
				return;
			}
			GridItem root = панельСвойств.SelectedGridItem;
			while (root.GridItemType != GridItemType.Root)
				root = root.Parent;
			root = найтиПоПути(propertyName, root);
			if (root != null)
			{
				панельСвойств.SelectedGridItem = root;
				if (root.Expandable && !root.Expanded)
					root.Expanded = true;
			}
		}

		/// <summary>
		/// Static and posted to the node's tree thread when needed. The icon comes from
		/// obj.Отображение and the text from obj.ToString().
		/// </summary>
		private static void настроитьОтображение(IОбъектВДереве obj, TreeNode node)
		{
			if (obj == null || node == null) return;
			if (obj.управлениеОтображением == null)
				return;
			TreeView treeView = node.TreeView;
			if (treeView != null && treeView.InvokeRequired)
			{
				treeView.BeginInvoke(new Action<IОбъектВДереве, TreeNode>(настроитьОтображение), new object[] { obj, node });
				return;
			}
			try
			{
				bool redrawed = true;
				if (node.SelectedImageIndex != obj.Отображение)
				{
					node.SelectedImageIndex = obj.Отображение;
					node.ImageIndex = obj.Отображение;
					redrawed = false;
				}
				if (node.Text != obj.ToString())
				{
					node.Text = obj.ToString();
					redrawed = false;
				}
				// When neither changed, only that row is invalidated, so decorators drawn by
				// деревоОбъектов_DecorateNode still repaint.
				if (redrawed && treeView != null)
					treeView.Invalidate(new Rectangle(0, node.Bounds.Top, treeView.Width, node.Bounds.Height));
			}
			catch (Exception) { }
		}

		public void деревоОбъектов_MouseDown(object sender, MouseEventArgs e)
		{
			// The menu is built afresh on each right-button press from the selection at that
			// moment. A null result leaves the tree with no context menu.
			if (e.Button == MouseButtons.Right)
				ContextMenu = ПолучитьКонтекстноеменю(SelectedObjects);
		}

		/// <summary>
		/// Контекстное меню для дерева устройств
		/// </summary>
		/// <param name="objects">выделенные объекты</param>
		/// <returns>контекстное меню</returns>
		public ContextMenu ПолучитьКонтекстноеменю(IEnumerable<IОбъектВДереве> objects)
		{
			var dict = new Hashtable();
			var list = objects.ToList();
			bool multiObjects = list.Count > 1;
			foreach (var iobj in list)
			{
				var obj = ВключенАрхивныйВид ? iobj.ОбъектВПлеере : iobj.ОбъектВРеале;
				foreach (var item in obj.ПолучитьКомандыДляКонтекстногоМеню()
				                        .Concat(AdditionalContextMenuCommandManager.GetCommands(obj)))
				{
					// The non-short-circuit & gives the same result as && here; both operands are
					// plain bools.
					if (!item.AcceptMultiObjects & multiObjects)
						continue;

					//если название однно для нескольких элементов контекстного меню
					var название = item.название;
					// Separators all share the name "-", so each is keyed with its Index to keep
					// them apart in dict.
					if (item.название == "-")
						название += item.Index;
					var menuItem = (MenuItemСТэгом)dict[название];
					if (menuItem == null)
					{
						var commandHolder = new ContextMenuCommandHolder(obj, item);
						menuItem = new MenuItemСТэгом(item.название, commandHolder.MenuItemHandler);
						menuItem.Tag = commandHolder;
						menuItem.MergeOrder = item.Index;
						menuItem.Checked = item.ItemChecked;
						menuItem.Enabled = item.handler != null;
						dict.Add(название, menuItem);
					}
					else
					{
						var tag = (ContextMenuCommandHolder)menuItem.Tag;
						var commandInMenuItem = tag.Command;
						menuItem.Checked |= item.ItemChecked;
						if (item.handler != null && commandInMenuItem.CompositeWith(item))
							tag.Add(obj, item);
					}
				}
			}

			if (dict.Count == 0)
				return null;

			var contextMenu = new ContextMenu();
			var coll = new ArrayList(dict.Values);
			// Items are placed in MergeOrder, which is each first command's Index, so positional
			// inserts in запихатьЭлементВМеню see lower orders first.
			coll.Sort(new MenuItemComparer());
			foreach (var item in coll)
				запихатьЭлементВМеню((MenuItem)item, contextMenu.MenuItems);
			// Separators left at the top by dropped commands are trimmed.
			while (contextMenu.MenuItems.Count > 0 && contextMenu.MenuItems[0].Text == "-")
				contextMenu.MenuItems.RemoveAt(0);
			return contextMenu;
		}
		private class MenuItemComparer : IComparer
		{
			/// <summary>
			/// Orders menu items by MergeOrder. Any non-menu argument compares as less.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				if (x is MenuItem && y is MenuItem)
				{
					MenuItem mi1 = (MenuItem)x;
					MenuItem mi2 = (MenuItem)y;
					return mi1.MergeOrder.CompareTo(mi2.MergeOrder);
				}
				return -1;
			}
		}
		/// <summary>
		/// A backslash in the text nests the item: "A\\B\\C" goes into submenu A, then B, and shows
		/// as "C". Because pos &gt; 0 is required, a leading backslash stays as text. The item and
		/// each submenu take position MergeOrder when that is within the collection: order 2 into
		/// three items inserts at 2, and order 5 appends.
		/// </summary>
		private void запихатьЭлементВМеню(MenuItem menuItem, Menu.MenuItemCollection coll)
		{
			int pos = menuItem.Text.IndexOf('\\');
			if (pos > 0)
			{
				String подменю = menuItem.Text.Substring(0, pos);
				menuItem.Text = menuItem.Text.Substring(pos + 1); // меняем текст, чтоб отображался только после последнего слэша
				int index = menuItem.MergeOrder;
				var newColl = найтиИлиСоздатьПодменю(подменю, coll, index);
				запихатьЭлементВМеню(menuItem, newColl);
			}
			else
			{
				if (menuItem.MergeOrder > coll.Count)
					coll.Add(menuItem);
				else
					coll.Add(menuItem.MergeOrder, menuItem);
			}
		}
		/// <summary>
		/// Reuses the first submenu with the same text; otherwise a new one is created and
		/// positioned by Index the same way.
		/// </summary>
		private Menu.MenuItemCollection найтиИлиСоздатьПодменю(String подменю, Menu.MenuItemCollection coll, int Index)
		{
			foreach (MenuItem child in coll)
			{
				if (child.Text == подменю)
					return child.MenuItems;
			}
			var item = new MenuItem(подменю);
			if (Index > coll.Count)
				coll.Add(item);
			else
				coll.Add(Index, item);
			return item.MenuItems;
		}
		delegate void убитьВсехInvoke();
		public void убитьВсех()
		{

			if (InvokeRequired)
			{
				// Posted to the UI thread when needed. Afterwards the tree, its multi-select list
				// and the grid are all empty.
				BeginInvoke(new убитьВсехInvoke(убитьВсех));
				return;
			}
			деревоОбъектов.Nodes.Clear();
			деревоОбъектов.убратьВыделениеИОчиститьСписок();
			панельСвойств.SelectedObject = null;
		}

		private void панельСвойств_Click(object sender, EventArgs e)
		{
			// Ignored while an editor is active. Otherwise, sibling rows of the clicked one
			// collapse and the grid repaints. The finally block reports the current row even if
			// that step threw.
			if (панельСвойствРедактируется(панельСвойств))
				return;
			try
			{
				закрытьЭлементыЭтогоУровня(панельСвойств.SelectedGridItem);
				using (refresh.Capture())
				{
					// a repaint (the rows read their values as they are drawn): Mono's grid takes Refresh for its objects
					// set anew, which chose the default row and scrolled to it, so the clicked row was lost
					панельСвойств.Invalidate(true);
				}
			}
			catch { }
			finally
			{
				if (СменаАктивногоЭлементаВПанелиСвойств != null)
					СменаАктивногоЭлементаВПанелиСвойств(sender, new SelectedGridItemChangedEventArgs(null, панельСвойств.SelectedGridItem));
			}
		}

		private const int WM_LBUTTONUP = 0x0202;
		/// <summary>
		/// A left-button release on the grid's active child window is handled as a grid click.
		/// Returning false lets the message be dispatched as usual.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			int msg = m.Msg;
			if (msg == WM_LBUTTONUP)
			{
				if (панельСвойств.ActiveControl != null && m.HWnd == панельСвойств.ActiveControl.Handle)
					панельСвойств_Click(this, EventArgs.Empty);
			}
			return false;
		}

		private void деревоОбъектов_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Renaming is refused in the archive view, for tags without a name, and for a server
			// that is not ready.
			if (ВключенАрхивныйВид || !(e.Node.Tag is IОбъектСИменем) || этоНеподключённыйСервер(e.Node.Tag))
			{
				e.CancelEdit = true;
				return;
			}
			var obj = (IОбъектСИменем)e.Node.Tag;
			if (!obj.МожемНастраивать)
			{
				var source = МаркерHelper.получитьМаркерОбъекта(obj);
				// A user without rights gets an error event in LogSystem, which must be assigned
				// before this can run.
				LogSystem.log_добавитьСобытие(new Событие("У вас недостаточно прав для переименования объекта", ТипСобытияEnum.Ошибка, source));
				e.CancelEdit = true;
				return;
			}
		}

		private bool этоНеподключённыйСервер(object obj)
		{
			Сервер сервер;
			if ((сервер = obj as Сервер) != null && !сервер.Готов)
				return true;
			return false;
		}

		private void ИнспекторОбъектов_Resize(object sender, EventArgs e)
		{
			// The splitter handler is detached while the grid is resized in code, so the new
			// height is not read back as a user move that would change the ratio.
			разделительИнспектораОбъектов.SplitterMoved -= разделительИнспектораОбъектов_SplitterMoved;
			панельСвойств.Size = new Size(панельСвойств.Size.Width, (int)(Size.Height * ОтношениеРазмераПанелиСвойств));
			разделительИнспектораОбъектов.SplitterMoved += разделительИнспектораОбъектов_SplitterMoved;
		}

		private void панельСвойств_SelectedObjectsChanged(object sender, EventArgs e)
		{
			if (панельСвойств.SelectedObject == null && СменаАктивногоЭлементаВПанелиСвойств != null)
				СменаАктивногоЭлементаВПанелиСвойств(sender, new SelectedGridItemChangedEventArgs(null, null));
		}

		private void разделительИнспектораОбъектов_SplitterMoved(object sender, SplitterEventArgs e)
		{
			// Ratio of grid height to control height, for example 300 / 600 = 0.5. The setter then
			// re-applies it through ИнспекторОбъектов_Resize before listeners are told.
			ОтношениеРазмераПанелиСвойств = (float)панельСвойств.Height / this.Height;
			if (СменаОтношенияРазмераПанелиСвойств != null)
				СменаОтношенияРазмераПанелиСвойств.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// Происходит когда изменяется отношение размера панели свойств к размеру всего контрола
		/// </summary>
		public event EventHandler СменаОтношенияРазмераПанелиСвойств;

		/// <summary>
		/// Accepts a dragged TreeNode (as started by the old-strategy ItemDrag) or DragNDropData.
		/// It maps the object to its counterpart for the current mode and returns it only if it can
		/// be reordered in the tree.
		/// </summary>
		private IПеретаскиваемыйВДеревеОбъект извлечьПеретаскиваемыйВДеревеОбъект(DragEventArgs e)
		{
			IОбъектВДереве iobj = null;
			var treeNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
			if (treeNode != null)
			{
				iobj = (IОбъектВДереве)treeNode.Tag;
			}
			else
			{
				var dragNDropData = (DragNDropData)e.Data.GetData(typeof(DragNDropData));
				if (dragNDropData != null)
				{
					iobj = dragNDropData.obj as IОбъектВДереве;
				}
			}
			if (iobj == null) return null;

			if (ВключенАрхивныйВид)
				iobj = iobj.ОбъектВПлеере;
			else
				iobj = iobj.ОбъектВРеале;
			return iobj as IПеретаскиваемыйВДеревеОбъект;
		}

		public event Action<IПеретаскиваемыйВДеревеОбъект, int> СменаПорядкаВДереве_Move;

		/// <summary>
		/// Происходит при двойном щелчке по деревуОбъектов.
		/// </summary>
		public event EventHandler ДеревоОбъектов_DoubleClick;

		public event NodeLabelEditEventHandler ДеревоОбъектов_AfterLabelEdit;

		private void деревоОбъектов_DragEnter(Object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			// Reorderable objects get Move. Anything else goes to this control's own DragEnter
			// event, so outer handlers decide.
			if (извлечьПеретаскиваемыйВДеревеОбъект(e) != null)
				e.Effect = DragDropEffects.Move;
			else
				OnDragEnter(e);
		}
		/// <summary>
		/// Перемещает перетаскиваемый объект на новое место среди корневых узлов дерева.
		/// </summary>
		private void деревоОбъектов_DragDrop(Object sender, DragEventArgs e)
		{
			// The drop point is mapped to the root ancestor of the node under it, and the dragged
			// node moves to that root index. A drop below all nodes targets the end. The node is
			// removed before the insert, so dragging root 0 onto root 3 shifts the target to 2 and
			// places the dragged node after it.
			int порядок = -1;
			TreeNode node = null;
			var объект = извлечьПеретаскиваемыйВДеревеОбъект(e);
			if (объект == null)
			{
				OnDragDrop(e);
				return;
			}

			node = (TreeNode)объект.управлениеОтображением.GetUIObject(this);

			// перемещаем объект в дереве
			var точка = new Point(e.X, e.Y);
			точка = деревоОбъектов.PointToClient(точка);
			var настоящийNode = деревоОбъектов.GetNodeAt(точка);
			if (настоящийNode == null)
			{
				порядок = деревоОбъектов.Nodes.Count;
			}
			else
			{
				while (настоящийNode.Parent != null)
					настоящийNode = настоящийNode.Parent;
				порядок = деревоОбъектов.Nodes.IndexOf(настоящийNode);
			}
			if (порядок < 0) return;
			деревоОбъектов.Nodes.Remove(node);
			деревоОбъектов.Nodes.Insert(порядок, node);
			if (СменаПорядкаВДереве_Move != null)
				СменаПорядкаВДереве_Move(объект, порядок);
		}

		private void деревоОбъектов_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// A null Label means the edit was cancelled, so the name is kept. The outer event is
			// raised either way.
			if (e.Label != null && e.Node.Tag is IОбъектСИменем объект)
				объект.Название = e.Label;
			if (ДеревоОбъектов_AfterLabelEdit != null)
				ДеревоОбъектов_AfterLabelEdit(sender, e);
		}

		private void деревоОбъектов_DoubleClick(object sender, EventArgs e)
		{
			if (ДеревоОбъектов_DoubleClick != null)
				ДеревоОбъектов_DoubleClick(sender, e);
		}

		/// <summary>
		/// Сворачивает все узлы.
		/// </summary>
		public void CollapseAll()
		{
			деревоОбъектов.CollapseAll();
		}
        /// <summary>
        /// Does nothing for an object without a display or whose node is not in a tree.
        /// </summary>
        public void EnsureVisible(IОбъектВДереве объект)
        {
            if (объект == null || объект.управлениеОтображением == null)
                return;
            var node = (TreeNode)объект.управлениеОтображением.GetUIObject(this);
            if (node.TreeView == null)
                return;
            node.EnsureVisible();
        }
        void IPresenter.убратьОтображение(IОбъектВДереве объект)
        {
            // The display is read at the call, as in создатьОтображение.
            удалитьNodeИзДерева(объект?.управлениеОтображением);

        }
        /// <summary>The display taken at the call and its node found on the tree's thread, after the calls posted before it (see создатьОтображение).</summary>
        private void удалитьNodeИзДерева(УправлениеОтображением отображение)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<УправлениеОтображением>(удалитьNodeИзДерева), отображение);
                return;
            }
            // A display with no node for this inspector is skipped.
            var node = (TreeNode)отображение?.GetUIObject(this);
            if (node == null)
                return;

            try
            {
                // As in удалитьСерверПоТэгу, the grid lets go of the removed selected node's object.
                if (деревоОбъектов.SelectedNode == node)
                    панельСвойств.SelectedObject = null;
                node.Remove();
            }
            catch (Exception) { }
        }
        void IPresenter.создатьОтображение(IОбъектВДереве объект)
        {
            создатьОтображение(объект, объект?.управлениеОтображением);
        }
        /// <summary>
        /// The display is taken at the call, not when the call posted to the tree's thread runs: by
        /// then a found server may have handed it to the server connecting it
        /// (ДиспетчерСерверов.подключить), whose node it is.
        /// </summary>
        private void создатьОтображение(IОбъектВДереве объект, УправлениеОтображением obj)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<IОбъектВДереве, УправлениеОтображением>)создатьОтображение, объект, obj);
                return;
            }
            if (obj == null)
                return;
            var hm = (объект as IОбъектСМаркером)?.Маркер ?? МаркерИсточника.Empty;
            TreeNode node = new_TreeNode(объект.ToString(), hm.Host.ToString());
            node.Tag = объект;
            obj.SetUIObject(this, node);
            настроитьОтображение(объект, node);
        }
        void IPresenter.добавитьОбъектВДерево(IОбъектВДереве parent, IОбъектВДереве объект)
        {
            добавитьОбъектВДерево(parent, объект, объект.управлениеОтображением);
        }
        /// <summary>The display taken at the call, as for создатьОтображение.</summary>
        private void добавитьОбъектВДерево(IОбъектВДереве parent, IОбъектВДереве объект, УправлениеОтображением отображение)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action<IОбъектВДереве, IОбъектВДереве, УправлениеОтображением>)добавитьОбъектВДерево, parent, объект, отображение);
                return;
            }
            if (отображение == null)
                return;
            var node = (TreeNode)отображение.GetUIObject(this);
            // A node already in the tree stays where it is (a rights setting re-adds its owner).
            if (node.TreeView != null || node.Parent != null)
                return;
            if (parent == null)
            {
                добавитьВRoot(node);
                return;
            }
            if (parent.управлениеОтображением != null)
            {
                var iobj = объект as IОбъектСМаркером;
                var hm = iobj != null ? iobj.Маркер : МаркерИсточника.Empty;
                добавитьСоблюдаяПорядок((TreeNode)(parent.управлениеОтображением.GetUIObject(this)), node, hm);
            }
        }
		
		
		/// <summary>
		/// Same-type siblings are kept ordered by Номер: a camera numbered 3, added to [Камера 1,
		/// Камера 5, ДвижениеПоВидео 1], goes before Камера 5 at index 1. Different types follow
		/// порядокУстройств: a ДвижениеПоВидео added after [Камера 1] passes the camera, since
		/// Камера precedes it, and is appended.
		/// </summary>
		internal static void добавитьСоблюдаяПорядок(TreeNode parentNode, TreeNode addedNode, МаркерИсточника маркерДобавляемогоУстройства)
        {
            foreach (TreeNode node in parentNode.Nodes)
            {
				var tag = node.Tag as IИсточникСигнала;
                // Children whose tag is not an IИсточникСигнала get type -1, the last entry of
                // порядокУстройств, so they sort after listed types.
                var тип = tag != null ? tag.Категория : (ТипИсточникаEnum)(-1);
                if (тип == маркерДобавляемогоУстройства.Тип)
                {
                    var iobj = (IОбъектВДереве)node.Tag as IОбъектСМаркером;
                    var hm = iobj != null ? iobj.Маркер : МаркерИсточника.Empty;
                    if (hm.Номер > маркерДобавляемогоУстройства.Номер)
                    {
                        parentNode.Nodes.Insert(node.Index, addedNode);
                        return;
                    }
                }
				else if(!устройстваСледуютПоПорядку(тип, маркерДобавляемогоУстройства.Тип))
                {
                    parentNode.Nodes.Insert(node.Index, addedNode);
                    return;
                }
            }
            parentNode.Nodes.Add(addedNode);
		}
		/// <summary>
		/// Types missing from this list order as follows: as an existing child, the added node goes
		/// before it; as the added node, it passes every listed child and lands after them.
		/// </summary>
		private static readonly ТипИсточникаEnum[] порядокУстройств = 
		{
			ТипИсточникаEnum.Сервер, ТипИсточникаEnum.Камера, ТипИсточникаEnum.Проекция, ТипИсточникаEnum.РегисторВидеоStorm,
			ТипИсточникаEnum.ДвижениеПоВидео, ТипИсточникаEnum.ГосНомер, ТипИсточникаEnum.Лицо, ТипИсточникаEnum.Микшер, ТипИсточникаEnum.Компас,
			ТипИсточникаEnum.ПриёмникСигналаТревоги, ТипИсточникаEnum.ДискретныйВход, (ТипИсточникаEnum)(-1)
		};

		/// <summary>
		/// True when устройство1 belongs before устройство2, with unlisted types treated as
		/// described at порядокУстройств.
		/// </summary>
		private static bool устройстваСледуютПоПорядку(ТипИсточникаEnum устройство1, ТипИсточникаEnum устройство2)
		{
			var порядок1 = Array.IndexOf(ИнспекторОбъектов.порядокУстройств, устройство1);
			if (порядок1 < 0)
				return false;
			var порядок2 = Array.IndexOf(ИнспекторОбъектов.порядокУстройств, устройство2);
			if (порядок2 < 0)
				return true;
			return порядок1 < порядок2;
		}

		delegate void добавитьВRootInvoke(TreeNode node);
		private void добавитьВRoot(TreeNode node)
		{
			if (деревоОбъектов.InvokeRequired)
			{
				// Posted through the tree, so it always runs on the tree's own thread.
				деревоОбъектов.BeginInvoke(new добавитьВRootInvoke(добавитьВRoot), node);
				return;
			}
			// The add is queued (BeginInvoke), so a server node that was handed over and re-added
			// can arrive when it is already in the tree. WinForms refuses a node in two places;
			// Mono's TreeView would link it twice and loop, so an already placed node is left alone.
			if (node == null || node.TreeView != null || node.Parent != null)
				return;
			деревоОбъектов.Nodes.Add(node);
		}

		private void деревоОбъектов_DecorateNode(TreeNode node, Graphics g)
		{
			// Draws the decorators of the counterpart for the current mode; the node's tag must be
			// an IОбъектВДереве.
			if (node == null)
				return;
			var obj = (IОбъектВДереве)node.Tag;
			if (ВключенАрхивныйВид)
				obj = obj.ОбъектВПлеере;
			else
				obj = obj.ОбъектВРеале;
			obj.Декораторы.Draw(node, g, decoratorsDrawHelper);
		}

		/// <summary>
		/// Разворачивает объекты в дереве
		/// </summary>
		internal void РазвернутьОбъектыВДереве()
		{
			foreach (TreeNode node in деревоОбъектов.Nodes)
			{
				node.Expand();
			}
		}

		/// <summary>
		/// Сворачивает объекты в дереве
		/// </summary>
		internal void СвернутьОбъектыВДереве()
		{
			foreach (TreeNode node in деревоОбъектов.Nodes)
			{
				node.Collapse();
			}
		}

		/// <summary>
		/// Запускает сортировку объектов в дереве по IP (по имени объекта).
		/// </summary>
		internal void СортировкаОбъектовВДеревеПоIP()
		{
			// Only root nodes are sorted. Two IP-address hosts are compared with Utils.Compare;
			// any other pair compares the hosts' text ordinally. Array.Sort is not stable, so
			// nodes with equal hosts may swap. The roots are then cleared and re-added in the new
			// order.
			TreeNode[] array = new TreeNode[деревоОбъектов.Nodes.Count];
			деревоОбъектов.Nodes.CopyTo(array, 0);
			Comparison<TreeNode> comparison = (node1, node2) =>
								 {
									 var obj1 = node1.Tag as IОбъектСМаркером;
									 var obj2 = node2.Tag as IОбъектСМаркером;
									 var hm1 = obj1 != null ? obj1.Маркер : МаркерИсточника.Empty;
									 var hm2 = obj2 != null ? obj2.Маркер : МаркерИсточника.Empty;
									 var ip1 = hm1.Host as Domination.Net.IPAddress;
									 var ip2 = hm2.Host as Domination.Net.IPAddress;
									 if (ip1 != null && ip2 != null)
										 return commonUtils.Utils.Compare(ip1, ip2);
									 return String.CompareOrdinal(hm1.Host.ToString(), hm2.Host.ToString());
								 };
			Array.Sort(array, comparison);
			деревоОбъектов.Nodes.Clear();
			деревоОбъектов.Nodes.AddRange(array);
		}
		/// <summary>
		/// Запускает сортировку объектов в дереве в алфавитном порядке.
		/// </summary>
		internal void СортировкаОбъектовВДеревеПоИмени()
		{
			// Ordinal comparison of the node text is by UTF-16 code: uppercase Latin comes before
			// lowercase, and Latin comes before Cyrillic ("camera" before "Камера").
			var managedCollection = new List<TreeNode>(деревоОбъектов.Nodes.Cast<TreeNode>());
			managedCollection.Sort((node1, node2) => string.CompareOrdinal(node1.Text, node2.Text));
			деревоОбъектов.Nodes.Clear();
			деревоОбъектов.Nodes.AddRange(managedCollection.ToArray());
		}
		/// <summary>
		/// The project must be a TProject; otherwise the splitter-position lambdas throw when they
		/// run. Drops on the user-defined tree are routed to this control's DragDrop event, and its
		/// selections go through отметитьВДереве. Calling this twice subscribes the handlers twice.
		/// </summary>
		public void InitUILogic(vi.XMLProject project, vi.ILogSystem logSystem, TreeViewPresenter treeViewPresenter)
		{
			var serializer = new UIObjectsTree.Serializer(project, logSystem);
			treeViewPresenter.Init(serializer, treeViewUserDefined, imageList, 
				                   () => ВключенАрхивныйВид, 
				                   отметитьВДереве);
			controlSizeChangeLogic = new ControlSizeChangeLogic(this, treeViewUserDefined, splitterBetweenTrees);
			controlSizeChangeLogic.Init(() => ((TProject)project).Settings.UserViewSplitterRelativePosition, 
				                        value => ((TProject)project).Settings.UserViewSplitterRelativePosition = value);

			treeViewPresenter.DragDrop += OnDragDrop;
			OnSelectObjects += treeViewPresenter.SelectObjects;
		}

		private ControlSizeChangeLogic controlSizeChangeLogic;

		/// <summary>
		/// Created in the constructor before site, which wraps it.
		/// </summary>
		private ServiceContainer serviceContainer;
	}
}
