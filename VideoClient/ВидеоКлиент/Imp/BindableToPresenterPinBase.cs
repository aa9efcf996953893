/*
 * Base for command transmitters that can be bound to a camera's titles to display a contact's
 * state. It holds the target presenter marker and three icon keys: closed, open, and no data.
 * These are shown as ordered property-grid properties in one category and saved with the project.
 * Events are raised when the presenter, icons, title or state change. Derived classes supply
 * Refresh, Dispose, Title and the nullable State, and call the protected On… helpers to raise the
 * matching events.
 */
using System;
using commonUtils;
using vi;
using vi.VideoPanel.Titles;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Editors;

namespace ВидеоКлиент.Imp
{
    public abstract class BindableToPresenterPinBase : ПередатчикКомманды, IBindableToPresenterPin
    {
        /// <summary>
        /// Category that groups the four binding properties together in the property grid.
        /// </summary>
        private const string ShowInCellCategoryName = "Отображение в ячейке";
        public abstract void Refresh();
        public abstract void Dispose();
        public abstract string Title { get; set; }
        public abstract bool? State { get; }

        protected BindableToPresenterPinBase(ПередатчикКомманды передатчик, int порядковыйНомер)
            : base(передатчик, порядковыйНомер)
        {
        }

        public event Action<IDisposable> Disposed;
        /// <summary>
        /// Copies the delegate to a local before invoking, so a handler removed on another thread
        /// between the null check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnDisposed()
        {
            var tmp = Disposed;
            tmp?.Invoke(this);
        }

        public event Action<IBindableToPresenterPin> TitleChanged;
        protected void OnTitleChanged()
        {
            var tmp = TitleChanged;
            tmp?.Invoke(this);
        }

        /// <summary>
        /// Handlers receive the pin, the previous marker and the new marker.
        /// </summary>
        public event Action<IBindableToPresenterPin, МаркерИсточника, МаркерИсточника> PresenterChanged;
        private МаркерИсточника presenter;
        [ПорядокAttribute(1)]
        [System.ComponentModel.Category(ShowInCellCategoryName)]
        [System.ComponentModel.TypeConverter(typeof(МаркерConverter))]
        [System.ComponentModel.Editor(typeof(BindedPresenterEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DisplayName("Отображать на")]
        [System.ComponentModel.Description("Камера в титрах которой будет отображаться состояние контакта.")]
        [СвойствоПроекта]
        public МаркерИсточника Presenter
        {
            get { return presenter; }
            // Raises PresenterChanged with the old and new markers even when they are equal, then
            // calls the derived Refresh.
            set
            {
                var tmp = presenter;
                presenter = value;
                PresenterChanged?.Invoke(this, tmp, value);
                this.Refresh();
            }
        }

        public event Action<IBindableToPresenterPin> StateChanged;
        protected void OnStateChanged()
        {
            var tmp = StateChanged;
            tmp?.Invoke(this);
        }

        /// <summary>
        /// One event serves all three icon properties. Handlers get only the old and new keys, not
        /// which property changed.
        /// </summary>
        public event Action<IBindableToPresenterPin, IconKey, IconKey> IconsChanged;
        /// <summary>
        /// Each default icon key has an empty first part and a fixed name for its state.
        /// </summary>
        private IconKey connectedImagePath = new IconKey(string.Empty, "Connected");
        [ПорядокAttribute(2)]
        [System.ComponentModel.Category(ShowInCellCategoryName)]
        [System.ComponentModel.TypeConverter(typeof(IconsFilePathConverter))]
        [System.ComponentModel.Editor(typeof(ConnectedIconFilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DisplayName("Замкнут")]
        [System.ComponentModel.Description("Иконка в титрах которая будет отображаться при замыкании контакта.")]
        [СвойствоПроекта]
        public IconKey ConnectedImagePath
        {
            get { return connectedImagePath; }
            set
            {
                var tmp = connectedImagePath;
                connectedImagePath = value;
                IconsChanged?.Invoke(this, tmp, value);
            }
        }

        private IconKey disconnectedImagePath = new IconKey(string.Empty, "Disconnected");
        [ПорядокAttribute(3)]
        [System.ComponentModel.Category(ShowInCellCategoryName)]
        [System.ComponentModel.TypeConverter(typeof(IconsFilePathConverter))]
        [System.ComponentModel.Editor(typeof(DisconnectedIconFilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DisplayName("Разомкнут")]
        [System.ComponentModel.Description("Иконка в титрах которая будет отображаться при размыкании контакта.")]
        [СвойствоПроекта]
        public IconKey DisconnectedImagePath
        {
            get { return disconnectedImagePath; }
            // Same pattern as ConnectedImagePath: store the new key, then raise IconsChanged with
            // the old and new keys.
            set
            {
                var tmp = disconnectedImagePath;
                disconnectedImagePath = value;
                IconsChanged?.Invoke(this, tmp, value);
            }
        }
        private IconKey unknowedImagePath = new IconKey(string.Empty, "Unknowed");

        [ПорядокAttribute(4)]
        [System.ComponentModel.Category(ShowInCellCategoryName)]
        [System.ComponentModel.TypeConverter(typeof(IconsFilePathConverter))]
        [System.ComponentModel.Editor(typeof(UnknowedIconFilePathEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DisplayName("Нет данных о состоянии")]
        [System.ComponentModel.Description("Иконка в титрах которая будет отображаться когда нет данных о состоянии контакта.")]
        [СвойствоПроекта]
        public IconKey UnknowedImagePath
        {
            get { return unknowedImagePath; }
            set
            {
                var tmp = unknowedImagePath;
                unknowedImagePath = value;
                IconsChanged?.Invoke(this, tmp, value);
            }
        }
    }
}
