using System.Collections.Generic;
using Domination.Net;
using vi;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A server known only by its address (added by hand or kept in the project) that the client is
    /// not connected to. It shows in the object tree with the commands to connect and to remove it.
    /// </summary>
    public class НеподключённыйСервер : IНеподключённыйСервер, IОбъектВДереве, IОбъектСМаркером
    {
        private NetAddress host;
        private УправлениеОтображением _управлениеОтображением;
        private Decorators decorators;

        public НеподключённыйСервер(NetAddress host)
        {
            this.host = host;
        }

        public NetAddress Host
        {
            get { return host; }
            protected set { host = value; }
        }

        public virtual string Caption
        {
            get { return host.ToString(); }
        }

        public МаркерИсточника Маркер
        {
            get { return new МаркерИсточника(host, 0, ТипИсточникаEnum.Server); }
        }

        public НеподключённыйСерверContextMenuCommander ContextMenuCommander { get; set; }

        public УправлениеОтображением управлениеОтображением
        {
            get { return _управлениеОтображением; }
            set { _управлениеОтображением = value; }
        }

        /// <summary>
        /// Takes over the other server's display (its tree node keeps its place); the other is left
        /// with none, and the node is redrawn for this server.
        /// </summary>
        public void забратьОтображение(IНеподключённыйСервер сервер)
        {
            управлениеОтображением = сервер.управлениеОтображением;
            сервер.управлениеОтображением = null;
            Refresh();
        }

        public virtual int Отображение
        {
            get { return 0; }
        }

        Decorators IОбъектВДереве.Декораторы
        {
            get { return decorators ?? (decorators = создатьДекораторы()); }
        }

        protected virtual Decorators создатьДекораторы()
        {
            return DecoratorsFactory.createDecorators(this);
        }

        public virtual IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>();
            if (ContextMenuCommander == null)
                return результат;
            результат.Add(new КоммандаКонтекстногоМеню("Подключить", (s, e) => ContextMenuCommander.Подключить(this), 0));
            результат.Add(new КоммандаКонтекстногоМеню("Удалить", (s, e) => ContextMenuCommander.Удалить(this), 1));
            return результат;
        }

        public void Refresh()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.ИзменениеСвойствОбъекта(this, string.Empty);
        }

        IОбъектВДереве IОбъектВДереве.ОбъектВПлеере
        {
            get { return this; }
        }

        IОбъектВДереве IОбъектВДереве.ОбъектВРеале
        {
            get { return this; }
        }

        public void добавитьСебяВДерево()
        {
            if (управлениеОтображением != null)
                управлениеОтображением.фабрикаОтображений.добавитьОбъектВДерево(null, this);
        }

        public void убратьСебяИзДерева()
        {
            ОбъектВДеревеHelper.убратьСебяИзДерева(this);
        }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// A server that answered the LAN search (or is reached through a tunnel) but is not connected:
    /// its address, serial number (INN) and caption come from its description.
    /// </summary>
    public class НайденныйСервер : НеподключённыйСервер, IНайденныйСервер
    {
        private ServerDescription description;

        public НайденныйСервер(ServerDescription desc)
            : base(desc.NetAddress)
        {
            description = desc;
        }

        public string INN
        {
            get { return description.Inn; }
        }

        public override string Caption
        {
            get { return string.IsNullOrEmpty(description.Caption) ? Host.ToString() : description.Caption; }
        }

        /// <summary>
        /// The address the server answered from, as text.
        /// </summary>
        public string IP
        {
            get { return Host.Host; }
        }

        public ServerDescription Description
        {
            get { return description; }
        }

        public void UpdateDescription(ServerDescription desc)
        {
            description = desc;
            Host = desc.NetAddress;
            Refresh();
        }

        protected override Decorators создатьДекораторы()
        {
            return DecoratorsFactory.createDecorators(this);
        }

        public override IEnumerable<КоммандаКонтекстногоМеню> ПолучитьКомандыДляКонтекстногоМеню()
        {
            var результат = new List<КоммандаКонтекстногоМеню>(base.ПолучитьКомандыДляКонтекстногоМеню());
            if (ContextMenuCommander != null)
                результат.Add(new КоммандаКонтекстногоМеню("Конфигурация", (s, e) => ContextMenuCommander.Конфигурация(this), 2));
            return результат;
        }

        public override string ToString()
        {
            return Caption + " (" + INN + ")";
        }
    }

    /// <summary>
    /// A server reached through a tunnel of another server (its gateway).
    /// </summary>
    public class TunneledServer : НайденныйСервер
    {
        public TunneledServer(IНеподключённыйСервер parentServer, TunneledServerDescription description)
            : base(description)
        {
            ParentServer = parentServer;
        }

        /// <summary>
        /// The gateway server whose tunnel leads here.
        /// </summary>
        public IНеподключённыйСервер ParentServer { get; private set; }

        public new TunneledServerDescription Description
        {
            get { return (TunneledServerDescription)base.Description; }
        }

        protected override Decorators создатьДекораторы()
        {
            return DecoratorsFactory.createDecorators(this);
        }
    }

    public static class ServersFactoryHelper
    {
        /// <summary>
        /// The description a found-server entry is rebuilt from: a tunneled server keeps its
        /// gateway, any other its address, INN and caption.
        /// </summary>
        public static ServerDescription GetDescription(IНайденныйСервер сервер)
        {
            var tunneled = сервер as TunneledServer;
            if (tunneled != null)
                return tunneled.Description;
            var gInfo = сервер.Host as GatewayInfo;
            if (gInfo != null)
                return new TunneledServerDescription(gInfo);
            return new ServerDescription(сервер.Host, сервер.INN, сервер.Caption);
        }
    }
}
