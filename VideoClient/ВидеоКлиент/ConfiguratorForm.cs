/*
 * Turns the main client form into a configurator. The configurator always opens the "configurator"
 * project. It swaps an anonymous login for guest credentials, makes sure the view tree is never
 * empty, and turns on server autodiscovery. It also hides the commands that manage several views.
 * An autologin menu item is bound to whether settings hold a last password.
 */
using System;
using System.Windows.Forms;
using commonUtils;
using vi;
using ВидеоКлиент.Imp;
using ВидеоКлиент.UI.TreeOfViews;
using ВидеоКлиент.Логика;

namespace ВидеоКлиент
{
   /// <summary>
   /// Класс конфигуратора, производный от клиентского.
   /// SetupConfiguratorObjects вызывается после SetupObjects, в initInternal,
   /// а SetupConfiguratorUI вызывается в конце -- в наляпатьКонтролы
   /// </summary>
   public class ConfiguratorForm : главнаяФорма
   {
      public ConfiguratorForm()
      {
      }

      public ConfiguratorForm(Логика.IУправляемаяФорма управляемаяФорма, bool oneInstance, string profile, Логика.IRestarter restarter)
         : base(управляемаяФорма, oneInstance, profile, restarter)
      {
      }

      protected override void initInternal(string login, string password)
      {
         base.initInternal(login, password);
         // The check mark is set only after base initialization, so it reflects the settings state
         // at that point.
         menuItem_Autologin.Checked = AutoLogin;
         SetupConfiguratorObjects();
      }

      protected override void спроситьИмяИоткрытьПрофиль()
      {
         base.спроситьИмяИоткрытьПрофиль();

         // Clearing the flag makes later checks of вошлиАнонимно treat the guest session as a
         // named login.
         if (вошлиАнонимно)
         {
            Имя = "guest";
            Пароль = "guest";
            вошлиАнонимно = false;
         }
      }



      /// <summary>
      /// The userName argument is ignored; the same "configurator" project is loaded for every
      /// user.
      /// </summary>
      protected override void открытьПрофиль(string userName)
      {
         ((TProject)Project).Load("configurator");

         // The handler is attached only around OnLogin, so the empty-tree fix applies just to this
         // load.
         TreeOfViewsLogic.DeserializeTree += TreeOfViewsLogicOnDeserializeTree;

         TreeOfViewsLogic.OnLogin(Project,
                                  viewsTreeProject,
                                  вошлиАнонимно,
                                  false,
                                  contextMenu_Виды,
                                  тулБарВидов,
                                  скорректироватьМенюРедактированиеИУдаление,
                                  кнопкаПереключенияВидовПоТаймеру_Обновить,
                                  кнопкаПереключенияВидовПоТаймеру,
                                  механизмПереключенияВидовПоТаймеру,
                                  разделительРеальныхИАрхивныхВидов);

         // Detaching keeps repeated logins from stacking one extra handler per call.
         TreeOfViewsLogic.DeserializeTree -= TreeOfViewsLogicOnDeserializeTree;
      }

     

      /// <summary>
      /// вставить пустой вид в пустой проект, в конфигураторе пустого проекта быть не должно.
      /// </summary>
      private void TreeOfViewsLogicOnDeserializeTree(TreeNode<object> root)
      {
         // A tree that already has any node is left as loaded; only an empty root gets a single
         // 1×1 view.
         if (root.HasChildren)
         {
            return;
         }

         var view=new ВидType(Domination.VideoOutput.GridType.RowsByColumns, "View", true, 1, 1);
         root.AddChild(view);
      }

      protected override XMLProject создатьПроект(string path)
      {
         // The field is created here because the same instance is passed to the project and later
         // to TreeOfViewsLogic.OnLogin.
         viewsTreeProject = new ViewsTreeProject(null);
         return new ConfiguratorProject(path,
                                        VersionInfo.Instance,
                                        new vi.XMLProject.Defaults {Timegap = StartupSettings.Instance.TimegapDefaultValue},
                                        viewsTreeProject);
      }

      protected override void наляпатьКонтролы()
      {
         base.наляпатьКонтролы();
         // Each click flips the state through the AutoLogin setter, which stores or clears the
         // password.
         menuItem_Autologin.Click += (sender, e) => AutoLogin = !AutoLogin;

         SetupConfiguratorUI();
      }

      private Boolean AutoLogin
      {
         // True exactly when a last password is stored; missing settings read as false.
         get { return настройки?.ПоследнийПароль != null; }
         set
         {
            if (настройки == null)
               return;

            // Turning autologin on saves the current Пароль, and turning it off sets the stored
            // password to null.
            настройки.ПоследнийПароль = value ? Пароль : null;

            // The menu item may not exist yet, so it is updated only if present.
            if (menuItem_Autologin != null)
               menuItem_Autologin.Checked = value;
         }
      }

      /// <summary>
      /// The configurator looks for servers on the network, so new servers can be configured.
      /// </summary>
      private void SetupConfiguratorObjects()
      {
         АвтопоискСерверов = true;
      }

      /// <summary>
      /// A one-view project: views are not created, copied or deleted, nor switched by timer; the
      /// inspector with its properties panel is always shown.
      /// </summary>
      private void SetupConfiguratorUI()
      {
         menuItem_ВидНовый.Visible = false;
         menuItem_ВидКопировать.Visible = false;
         menuItem_ВидУдалить.Visible = false;
         кнопкаПереключенияВидовПоТаймеру.Visible = false;
         ИнспекторВидим = true;
         ПанельСвойствВидима = true;
      }

      protected override void отметитьТекущийВидВЗаголовке()
      {
         // The project title gets a fixed configurator suffix in place of the base title logic.
         управляемаяФорма.Text = Title + " - Конфигуратор";
      }
   }
}
