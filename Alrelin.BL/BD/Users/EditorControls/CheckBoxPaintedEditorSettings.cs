/*
 * Draws a user's per-channel rights as one checkbox in a property grid and switches them all at
 * once on a click. PaintValue and EditValue both test the settings with IsEnabled over the
 * configured channel count. EditValue builds a new per-channel array, wraps it through the
 * subclass's Create and copies it into the edited object with SetSettingsToAllChannels. The three
 * subclasses only choose the full rights value and the settings type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Mirivio.Extentions.Configuration.Implimentation;

namespace Alrelin.BL.BD.Users.EditorControls
{
    /// <summary>
    /// Property-grid editor of a user's per-channel report rights: checked while any channel
    /// grants a right; a click takes every right away or gives the full set to every channel.
    /// The settings object is changed in place and returned.
    /// </summary>
    public abstract class CheckBoxPaintedEditorSettingsBase : UITypeEditor
    {
        /// <summary>The rights a click gives to each channel.</summary>
        protected abstract uint FullFlags { get; }

        /// <summary>
        /// Builds the subclass's settings type around the given array; EditValue uses the result
        /// only as the source of the copy.
        /// </summary>
        protected abstract SettingsBase Create(uint[] flags);

        private static int ChannelCount
        {
            get { return ConfigManager.Instance.Current.MaxChannelCount; }
        }

        /// <summary>
        /// Reads entries 0 to MaxChannelCount-1 through the indexer, so the settings must hold at
        /// least that many channels.
        /// </summary>
        private static bool IsEnabled(SettingsBase settings)
        {
            for (int i = 0; i < ChannelCount; i++)
                if (settings[i] != 0)
                    return true;
            return false;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            SettingsBase settings = (SettingsBase)e.Value;
            Rectangle rect = e.Bounds;
            // Shrinks the cell by one pixel on each side; a cell two pixels wide or high leaves
            // nothing to draw, and the method returns.
            rect.Inflate(-1, -1);
            if (rect.Width <= 0 || rect.Height <= 0)
                return;
            ControlPaint.DrawCheckBox(e.Graphics, rect, IsEnabled(settings) ? ButtonState.Checked : ButtonState.Normal);
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            SettingsBase settings = (SettingsBase)value;
            // A new array starts as all zeros, so enabled settings are cleared. With four channels
            // and none enabled, the array becomes four copies of FullFlags.
            uint[] flags = new uint[ChannelCount];
            if (!IsEnabled(settings))
                for (int i = 0; i < flags.Length; i++)
                    flags[i] = FullFlags;
            // The copy runs over the edited object's own length, which must not exceed
            // MaxChannelCount. The same object is returned, so the grid keeps its reference.
            settings.SetSettingsToAllChannels(Create(flags));
            return value;
        }
    }

    public class CheckBoxPaintedEditorRequestSettings : CheckBoxPaintedEditorSettingsBase
    {
        protected override uint FullFlags { get { return RequestSettings.AdminDefaultFlags; } }
        protected override SettingsBase Create(uint[] flags) { return new RequestSettings(flags); }
    }

    public class CheckBoxPaintedEditorParkingSettings : CheckBoxPaintedEditorSettingsBase
    {
        protected override uint FullFlags { get { return ParkingSettings.AdminDefaultFlags; } }
        protected override SettingsBase Create(uint[] flags) { return new ParkingSettings(flags); }
    }

    public class CheckBoxPaintedEditorRemoteSettings : CheckBoxPaintedEditorSettingsBase
    {
        protected override uint FullFlags { get { return RemoteSettings.AdminDefaultFlags; } }
        protected override SettingsBase Create(uint[] flags) { return new RemoteSettings(flags); }
    }
}
