/*
 * Toolbar buttons that mirror the play and play-back controls of a ПанельПроигрывателя. Each
 * instance registers itself in the panel's кнопки list on construction. A click is forwarded to
 * the panel's matching action, and Update copies the panel's enabled state and shows the stop
 * image while that mode is active.
 */
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
public abstract class КнопкаBase : Кнопка
{
	/// <summary>
	/// Image indexes into the toolbar's image list for the play, play-back and stop icons.
	/// </summary>
	protected const int
		indx_Play = 7,
		indx_PlayBack = 8,
		indx_Stop = 9;
	protected ПанельПроигрывателя панельПроигрывателя;
	protected ToolBarButton button;

	public abstract void Update();
	public abstract void OnClick();

	public КнопкаBase(ПанельПроигрывателя панельПроигрывателя, ToolBarButton button)
	{
		this.панельПроигрывателя = панельПроигрывателя;
		this.button = button;
		панельПроигрывателя.кнопки.Add(this);
	}
}

public class КнопкаВоспрНазад : КнопкаBase
{
	public КнопкаВоспрНазад(ПанельПроигрывателя панельПроигрывателя, ToolBarButton button)
		: base(панельПроигрывателя, button)
	{  }

	public override void OnClick()
	{
		панельПроигрывателя.PerformButtonPlayBackClick();
	}

	public override void Update()
	{
		// Each property is written only when it differs, so repeated Update calls leave an
		// unchanged button untouched.
		if (button.Enabled != панельПроигрывателя.button_PlayBack.Enabled)
			button.Enabled = панельПроигрывателя.button_PlayBack.Enabled;

		// While playing back, the button shows stop, so the same button ends play-back.
		if (панельПроигрывателя.IsPlayingBack)
		{
			if (button.ImageIndex != indx_Stop)
				button.ImageIndex = indx_Stop;
		}
		else
		{
			if (button.ImageIndex != indx_PlayBack)
				button.ImageIndex = indx_PlayBack;
		}
	}
}

public class КнопкаВоспр : КнопкаBase
{
	public КнопкаВоспр(ПанельПроигрывателя панельПроигрывателя, ToolBarButton button)
		: base(панельПроигрывателя, button)
	{  }

	public override void OnClick()
	{
		панельПроигрывателя.PerformButtonPlayClick();
	}

	public override void Update()
	{
		if (button.Enabled != панельПроигрывателя.PlayButton.Enabled)
			button.Enabled = панельПроигрывателя.PlayButton.Enabled;

		// Same scheme as play-back: stop image while playing, play image otherwise.
		if (панельПроигрывателя.IsPlaying)
		{
			if (button.ImageIndex != indx_Stop)
				button.ImageIndex = indx_Stop;
		}
		else
		{
			if (button.ImageIndex != indx_Play)
				button.ImageIndex = indx_Play;
		}

	}
}
}
