/*
 * Defines a project provider that wraps another TProject passed to the constructor and forwards
 * most of its calls to that instance. A subclass can therefore override single virtual members and
 * let the rest pass through to the wrapped provider. When the wrapped instance is null, setters
 * and removers do nothing, and getters return neutral defaults such as false, -1, 0, null, empty
 * collections or Empty values, so a bare TProject acts as an empty project. Save, Load and the PTZ
 * pair are not forwarded, and Settings belongs to each instance rather than to the wrapped one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using Domination.VideoOutput;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;
using Domination.Net;
using vi.Settings;

namespace vi
{
    ///<summary>
    /// Провайдер проекта
    /// </summary>
    ///<remarks>Если провайдер поддерживает предварительную обработку,
    /// то он должен поддерживать свойство <see cref="Savable"/>
    /// таким образом, чтобы после окончания предварительной
    /// обработки можно было автоматически сохранить ее результаты.
    ///</remarks>
    public class TProject
    {
        /// <summary>
        /// Wrapped provider, possibly null; every forwarding member checks it before use, so null
        /// is a valid state meaning there is no backing provider.
        /// </summary>
        protected TProject imp;
        public TProject(TProject imp)
        {
            this.imp = imp;
            // Each wrapper gets its own fresh ProjectSettings, not the one held by imp, so
            // settings changed on an outer wrapper are not seen by the inner one.
            Settings = new ProjectSettings();
        }
        /// <summary>
        /// Можно ли сохранять данные проекта при
        /// вызове метода <see cref="Save"/>
        /// </summary>
        /// <remarks>Данное свойство полезно при предварительной
        /// обработке данных перед их записью</remarks>
        public virtual bool Savable
        {
            // Without a wrapped provider the assigned value is dropped, so the getter still
            // reports false right after setting true.
            set
            {
                if (imp != null)
                    imp.Savable = value;
            }
            // True only when a wrapped provider exists and itself reports true.
            get { return imp != null && imp.Savable; }
        }
        /// <summary>
        /// The base implementation does nothing and does not forward to imp, so data is persisted
        /// only by subclasses that override this.
        /// </summary>
        public virtual void Save()
        {
        }
        /// <summary>
        /// Also empty and not forwarded; the user argument is unused here.
        /// </summary>
        public virtual void Load(string user)
        {
        }
        public virtual bool GetSoundAttributes(
            string view_name,
            out Host host,
            out int source)
        {
            if (imp != null)
                return imp.GetSoundAttributes(view_name, out host, out source);
            // Placeholder outputs required by the out parameters; the false return tells the
            // caller to check the result before using host or source.
            host = null;
            source = -1;
            return false;
        }
        public virtual void SetSound(string view_name, Host host, int source)
        {
            if (imp != null)
                imp.SetSound(view_name, host, source);
        }
        public virtual void RemoveSound(string view_name)
        {
            if (imp != null)
                imp.RemoveSound(view_name);
        }
        public virtual ReadOnlyCollection<ВидType> GetViewList(bool вошлиАнонимно)
        {
            if (imp != null)
                return imp.GetViewList(вошлиАнонимно);
            // A new empty read-only list is returned on each call rather than null, so callers can
            // enumerate the result without a null check.
            return (new List<ВидType>()).AsReadOnly();
        }
        public virtual int ИндексКнопкиПереключенияВидов
        {
            set
            {
                if (imp != null)
                    imp.ИндексКнопкиПереключенияВидов = value;
            }
            get
            {
                // -1 is reported when no provider is wrapped; assignments in that state are
                // ignored.
                return imp == null
                           ? -1
                           : imp.ИндексКнопкиПереключенияВидов;
            }
        }
        public virtual bool GetCellAttributes(
            string view_name,
            int cell_no,
            out CellType Cell)
        {
            if (imp != null)
                return imp.GetCellAttributes(view_name, cell_no, out Cell);
            // The out parameter must be assigned, so a placeholder cell with Host.Empty and source
            // -1 is built; the false return marks it as not found.
            Cell = new CellType(0, Host.Empty, -1, 0, false);
            return false;
        }
        public virtual void SetCell(string view_name, CellType Cell)
        {
            if (imp != null)
                imp.SetCell(view_name, Cell);
        }
        public virtual void RemoveCell(string view_name, int cell_no)
        {
            if (imp != null)
                imp.RemoveCell(view_name, cell_no);
        }
        public virtual void SetView(ВидType вид)
        {
            if (imp != null)
                imp.SetView(вид);
        }
        public virtual ВидType GetViewAttributes(string name)
        {
            if (imp != null)
                return imp.GetViewAttributes(name);
            // Returns ВидType.Empty instead of null when there is no provider, so callers compare
            // against Empty rather than null.
            return ВидType.Empty;
        }
        public virtual void RemoveView(string name, int индексКнопкиПереключенияВидов)
        {
            if (imp != null)
                imp.RemoveView(name, индексКнопкиПереключенияВидов);
        }
        public virtual void ReplaceView(ВидType старыйВид, ВидType новыйВид)
        {
            if (imp != null)
                imp.ReplaceView(старыйВид, новыйВид);
        }
        public virtual void CloneView(ВидType старыйВид, ВидType новыйВид)
        {
            if (imp != null)
                imp.CloneView(старыйВид, новыйВид);
        }
        public virtual void SetПользовательскиеУстановки(ПользовательскиеУстановкиType установки)
        {
            if (imp != null)
                imp.SetПользовательскиеУстановки(установки);
        }
        public virtual ПользовательскиеУстановкиType GetПользовательскиеУстановки()
        {
            // Null when no provider is wrapped, so callers must check before reading the settings.
            return imp == null ? null : imp.GetПользовательскиеУстановки();
        }
        public virtual ServerAttributes GetServerAttributes(Host host)
        {
            // Null when there is no provider, so the result must be null-checked.
            return imp == null ? null : imp.GetServerAttributes(host);
        }
        public virtual int GetServerList(ref List<Host> result)
        {
            // The list is passed by reference to the wrapped provider; without one, the caller's
            // list is left as passed and the count returned is 0.
            return imp == null ? 0 : imp.GetServerList(ref result);
        }
        public virtual void SetServer(ServerAttributes attr)
        {
            if (imp != null)
                imp.SetServer(attr);
        }
        public virtual void MoveServer(Host host, int new_index)
        {
            if (imp != null)
                imp.MoveServer(host, new_index);
        }
        public virtual void SortServers(Func<string, string> getNameFunc = null)
        {
            // A null getNameFunc is passed through unchanged to the wrapped provider.
            if (imp != null)
                imp.SortServers(getNameFunc);
        }
        public virtual void RemoveServer(Host host)
        {
            if (imp != null)
                imp.RemoveServer(host);
        }
        public virtual void DisconnectServer(Host host)
        {
            if (imp != null)
                imp.DisconnectServer(host);
        }

        public virtual void ReplaceServer(Host oldHost, Host newHost)
        {
            if (imp != null)
                imp.ReplaceServer(oldHost, newHost);
        }
        /// <summary>
        /// Empty and not forwarded, so PTZ settings passed here are discarded unless a subclass
        /// overrides this.
        /// </summary>
        public virtual void SetPTZSettings(Host host, int source,
            PTZSettings settings)
        {
        }
        public virtual PTZSettings GetPTZSettings(Host host, int source)
        {
            // A fresh PTZSettings is built on every call without consulting imp, so the base class
            // never returns values stored through SetPTZSettings.
            return new PTZSettings();
        }
        public virtual void SetDecoder(Host host, int source,
            sbyte Яркость, sbyte Контраст, double Гамма)
        {
            if (imp != null)
                imp.SetDecoder(host, source, Яркость, Контраст, Гамма);
        }
        public virtual bool GetDecoder(Host host, int source,
            out sbyte Яркость, out sbyte Контраст, out double Гамма)
        {
            // With no provider, all three out values become 0 and false is returned, so zeros
            // should be read only after checking the result.
            if (imp == null)
            {
                Яркость = 0;
                Контраст = 0;
                Гамма = 0;
                return false;
            }
            return imp.GetDecoder(host, source, out Яркость, out Контраст, out Гамма);
        }
        public virtual void SetFilter(string view, МаркерИсточника маркер, int фильтр)
        {
            if (imp != null)
                imp.SetFilter(view, маркер, фильтр);
        }
        public virtual int GetFilter(string view, МаркерИсточника маркер)
        {
            // With no provider, 0 is returned; the getter has no separate found flag, so 0 is also
            // what a caller sees for an absent filter here.
            return imp != null ? imp.GetFilter(view, маркер) : 0;
        }

        public virtual void RemoveFilter(string view, МаркерИсточника маркер)
        {
            if (imp != null)
                imp.RemoveFilter(view, маркер);
        }
        public virtual void RemoveFilters(string view, Host host)
        {
            if (imp != null)
                imp.RemoveFilters(view, host);
        }
        public virtual void RemoveFilters(string view)
        {
            if (imp != null)
                imp.RemoveFilters(view);
        }
        public virtual void SetAlarm(Host host, ТипИсточникаEnum категория,
            int src, int level, string sound)
        {
            if (imp != null)
                imp.SetAlarm(host, категория, src, level, sound);
        }
        public virtual void GetAlarm(
            Host host,
            ТипИсточникаEnum категория,
            int src,
            out int level,
            out string sound)
        {
            if (imp == null)
            {
                // With no provider, sound is empty and level is -1; the method returns nothing, so
                // these values are what callers get in that case.
                sound = "";
                категория = ТипИсточникаEnum.Unkn;
                level = -1;
                return;
            }
            imp.GetAlarm(host,
                         категория,
                         src,
                         out level,
                         out sound);
        }
        public virtual void RemoveAlarm(Host host, ТипИсточникаEnum категория, int src)
        {
            if (imp != null)
                imp.RemoveAlarm(host, категория, src);
        }
        public virtual void RemoveAlarms(Host host)
        {
            if (imp != null)
                imp.RemoveAlarms(host);
        }
        public virtual void SetAMC(Host host, int src, string ip, int port)
        {
            if (imp != null)
                imp.SetAMC(host, src, ip, port);
        }
        public virtual void GetAMC(Host host, int src, out string ip, out int port)
        {
            if (imp == null)
            {
                // With no provider, ip is string.Empty and port is -1.
                ip = string.Empty;
                port = -1;
                return;
            }
            imp.GetAMC(host, src, out ip, out port);
        }
        public virtual void RemoveAMC(Host host, int src)
        {
            if (imp != null)
                imp.RemoveAMC(host, src);
        }
        public virtual void RemoveAMC(Host host)
        {
            if (imp != null)
                imp.RemoveAMC(host);
        }
        public virtual ArrayList getHotKeys()
        {
            if (imp != null)
                return imp.getHotKeys();
            // A new empty ArrayList is returned per call instead of null.
            return new ArrayList();
        }
        public virtual Keys getHotKey(Host host, int id)
        {
            if (imp != null)
                return imp.getHotKey(host, id);
            // Keys.None is returned when there is no provider to ask.
            return Keys.None;
        }
        public virtual void setHotKey(Host host, int id, Keys key)
        {
            if (imp != null)
                imp.setHotKey(host, id, key);
        }
        public virtual void removeHotKey(Host host, int id)
        {
            if (imp != null)
                imp.removeHotKey(host, id);
        }
        public virtual void removeHotKeys(Host host)
        {
            if (imp != null)
                imp.removeHotKeys(host);
        }
        public virtual DiscDevice GetHDD(uint deviceNumber)
        {
            // Null when no provider is wrapped; callers must check before using the device.
            return imp == null ? null : imp.GetHDD(deviceNumber);
        }
        public virtual void SetHDD(DiscDevice device)
        {
            if (imp != null)
                imp.SetHDD(device);
        }
        public virtual void RemoveHDD(uint deviceNumber)
        {
            if (imp != null)
                imp.RemoveHDD(deviceNumber);
        }
        public virtual ICollection GetHDDList()
        {
            if (imp == null)
            {
                // An empty DiscDevice array typed as ICollection gives Count 0 and an empty
                // enumeration rather than null.
                ICollection result = new DiscDevice[] { };
                return result;
            }
            return imp.GetHDDList();
        }
        public virtual ПоложениеТитровType GetTitlesDock(Host host, int src)
        {
            // Отсутствует is the default title position when no provider is wrapped.
            return imp == null
                       ? ПоложениеТитровType.Отсутствует
                       : imp.GetTitlesDock(host, src);
        }
        public virtual void SetTitlesDock(
            Host host,
            int src,
            ПоложениеТитровType value)
        {
            if (imp != null)
                imp.SetTitlesDock(host, src, value);
        }
        public virtual void RemoveTitlesDocks(Host host)
        {
            if (imp != null)
                imp.RemoveTitlesDocks(host);
        }
        /// <summary>
        /// Общие свойства проекта
        /// </summary>
        public virtual ProjectSettings Settings { get; protected set; }
    }
}
