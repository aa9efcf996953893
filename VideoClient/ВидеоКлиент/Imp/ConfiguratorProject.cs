/*
 * Project variant that reduces the inherited XML project to a single one-cell view. At most one
 * view is listed, every view's panel layout is replaced by one 1x1 single grid, and extended
 * statistics are always switched on in the user settings.
 */
using System.Collections.ObjectModel;
using System.Linq;
using vi;

namespace ВидеоКлиент.Imp
{
    public class ConfiguratorProject : vi.XMLProject
    {
        public ConfiguratorProject(string fn, System.Version version, vi.XMLProject.Defaults defaults, vi.TProject imp = null)
            : base(fn, version, defaults, imp)
        {
        }

        public override void Load(string user)
        {
            base.Load(user);
            // After loading, an empty last-active-view name defaults to "View", the same name used
            // by the fallback view in GetViewList.
            if (string.IsNullOrEmpty(Settings.LastActiveView))
                Settings.LastActiveView = "View";
        }

        public override ReadOnlyCollection<ВидType> GetViewList(bool вошлиАнонимно)
        {
            var base_list = base.GetViewList(вошлиАнонимно).Take(1).ToList().AsReadOnly();
            // When the base lists no views, a single 1x1 view named "View" is returned instead;
            // otherwise only the first base view is kept.
            if (base_list.Count == 0)
            {
                return new ВидType[]
                       {
                           new ВидType(Domination.VideoOutput.GridType.Single, "View", true, 1, 1)
                       }.ToList().AsReadOnly();
            }
            return base_list;
        }

        public override ВидType GetViewAttributes(string name)
        {
            var view = base.GetViewAttributes(name);
            // An unknown view name returns null and no panels are set.
            if (view == null) return null;
            view.Panels = new Domination.VideoOutput.PanelConfiguration[]
            {
                new Domination.VideoOutput.PanelConfiguration
                {
                    Columns = 1,
                    Rows = 1,
                    Type = Domination.VideoOutput.GridType.Single
                }
            };

            return view;
        }

        public override ПользовательскиеУстановкиType GetПользовательскиеУстановки()
        {
            var settings = base.GetПользовательскиеУстановки();
            settings.ExtendedStatistic = true;
            return settings;
        }
    }
}
