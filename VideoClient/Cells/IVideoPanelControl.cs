/*
 * Exposes the Windows Forms control members callers need for sizing, layout suspension, visibility
 * and repaint, plus two read-only values of its own.
 */
namespace Cells {
    using System.Windows.Forms;

    public interface IVideoPanelControl {
        int Width { get; set; }
        int Height { get; set; }
        int ВысотаТитровИРамокОтнимаемаяОтВысотыПанели { get; }
        void Invalidate();
        void SuspendLayout();
        void ResumeLayout();
        void Hide();
        void Show();
        // ReSharper disable once InconsistentNaming
        string ScreenGuid { get; }
    }
}
