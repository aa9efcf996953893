using System.Windows.Forms;
using Alrelin.AppFramework;

namespace Alrelin.Auto.Controls
{
	/// <summary>
	/// ChangeWorkingMode: the recognition panel entered (true) or left (false) the working mode.
	/// </summary>
	public delegate void ChangeModeHandler(bool isNowWorkingMode);

	/// <summary>
	/// The recognition panel the main form hosts (FormMainBase.CreateRecognizerControl): what the form calls on it.
	/// </summary>
	public interface IRecognizerControl
	{
		event ChangeModeHandler ChangeWorkingMode;

		DockStyle Dock { get; set; }

		bool HadBeenStarted { get; }

		bool IsWorkingMode { get; }

		void onMove();

		void onKeyDown(KeyEventArgs e);

		void FlushDatabase();

		void StopAll();

		void CloseAllForm();

		void ChangeMode();

		bool Start(ChannelDescription[] channels, bool realtime);

		void Pause();

		void SetDirectXOutput(bool enabled);
	}
}
