/*
 * A centred label that shows a waiting placeholder until ВездеПришёлОтвет is set to true. It
 * re-enables itself whenever it is disabled.
 */
using System;
namespace ВидеоКлиент.utils
{
	public class GarnelioDetectorBitsControl : System.Windows.Forms.Label
	{
    #region Дополнительные свойства
        public bool ВездеПришёлОтвет
        {
            set { Text = value ? String.Empty : "[Ожидание ответа]"; }
        }
    #endregion

    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        if (!Enabled)
        {
            // Setting Enabled raises OnEnabledChanged again, but Enabled is then true, so the
            // recursion stops after one step.
            Enabled = true;
        }
    }
    	
		public GarnelioDetectorBitsControl()
		{
            TextAlign = System.Drawing.ContentAlignment.MiddleCenter;   
        }
    }
}
