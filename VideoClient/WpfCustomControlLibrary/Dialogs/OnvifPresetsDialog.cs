/*
 * A window of PTZ presets built in code on top of an IOnvifPTZManager. Each button wraps one
 * manager call through the Button helper, which awaits it and shows any exception's message in the
 * status line. Buttons that change the preset list also reload it and then invoke
 * onPresetsChanged. The editing controls are added only when canEdit is true. The list is first
 * filled when the window loads, and again after each change.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ВидеоКлиент.Imp.Onvif;

namespace WpfCustomControlLibrary.Dialogs
{
    /// <summary>
    /// The camera's PTZ presets: go to one or to the home position; when editing is allowed, add
    /// the current position, override or remove a preset, or make the current position home.
    /// </summary>
    public class OnvifPresetsDialog : Window
    {
        private readonly IOnvifPTZManager _ptzManager;
        private readonly Action _onPresetsChanged;
        /// <summary>
        /// The items are OnvifPTZPreset objects; DisplayMemberPath shows their name property.
        /// </summary>
        private readonly ListBox _presets = new ListBox { DisplayMemberPath = "name", Height = 200 };
        private readonly TextBox _name = new TextBox();
        private readonly TextBlock _status = new TextBlock();

        public OnvifPresetsDialog(IOnvifPTZManager ptzManager, bool canEdit, Action onPresetsChanged)
        {
            _ptzManager = ptzManager;
            _onPresetsChanged = onPresetsChanged;
            Title = "Предустановки PTZ";
            Width = 320;
            SizeToContent = SizeToContent.Height;

            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(_presets);
            // With no selected preset, Task.FromResult(0) completes at once, so the click does
            // nothing and raises no error.
            panel.Children.Add(Button("Перейти", () => Selected == null ? Task.FromResult(0) : _ptzManager.GoToPresetAsync(Selected.token), false));
            panel.Children.Add(Button("Домой", _ptzManager.GoToHomePositionAsync, false));
            if (canEdit)
            {
                panel.Children.Add(new Label { Content = "Имя предустановки" });
                panel.Children.Add(_name);
                // The preset takes its name from the text box; true marks this action as changing
                // the list.
                panel.Children.Add(Button("Добавить текущую позицию", () => _ptzManager.AddPresetAsync(_name.Text), true));
                panel.Children.Add(Button("Переопределить выбранную", () => Selected == null ? Task.FromResult(0) : _ptzManager.OverridePresetAsync(Selected.token, _name.Text), true));
                panel.Children.Add(Button("Удалить выбранную", () => Selected == null ? Task.FromResult(0) : _ptzManager.RemovePresetAsync(Selected.token), true));
                // The home position is not part of the preset list, so no reload is needed.
                panel.Children.Add(Button("Текущая позиция - домашняя", _ptzManager.SetHomePositionAsync, false));
            }
            panel.Children.Add(_status);
            Content = panel;
            // The first load runs on Loaded; an error appears in the status line, not as an
            // exception.
            Loaded += async (sender, args) => await Reload(true);
        }

        private OnvifPTZPreset Selected
        {
            get { return _presets.SelectedItem as OnvifPTZPreset; }
        }

        /// <summary>
        /// changesPresets decides whether a successful action is followed by a reload and the
        /// onPresetsChanged callback.
        /// </summary>
        private Button Button(string text, Func<Task> action, bool changesPresets)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 4, 0, 0) };
            button.Click += async (sender, args) =>
            {
                try
                {
                    await action();
                    if (changesPresets)
                    {
                        await Reload(true);
                        // The callback runs only after the list has been reloaded and only on
                        // success.
                        _onPresetsChanged?.Invoke();
                    }
                    // A success clears any earlier error message.
                    _status.Text = string.Empty;
                }
                catch (Exception e)
                {
                    _status.Text = e.Message;
                }
            };
            return button;
        }

        private async Task Reload(bool useCache)
        {
            try
            {
                var presets = await _ptzManager.GetPresetsAsync(useCache, CancellationToken.None);
                // ToList takes a snapshot as the ItemsSource. If the request fails, the old list
                // stays and the message is shown.
                _presets.ItemsSource = presets.ToList();
            }
            catch (Exception e)
            {
                _status.Text = e.Message;
            }
        }
    }
}
