/*
 * A centered label showing "[Ожидание ответа]" until ВездеПришёлОтвет is set true, which clears
 * it; any disabling is undone at once in OnEnabledChanged.
 */
using System;

namespace ВидеоКлиент.Imp
{
 public class GarnelioDetectorBitsControl : System.Windows.Forms.Label
 {
  public bool ВездеПришёлОтвет
  {
   set
   {
    this.Text = value ? String.Empty
                             : "[Ожидание ответа]";
   }
  }

  protected override void OnEnabledChanged(EventArgs e)
  {
   base.OnEnabledChanged (e);
   if (!Enabled) Enabled = true;
  }

  public GarnelioDetectorBitsControl() : base()
  {
   this.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
  }
 }
}
