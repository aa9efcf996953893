/*
 * Base user control for dialogs shown inside a parent control: ShowDialog adds it to the parent
 * and stores a continuation, and Закрыть removes it and invokes that continuation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ВидеоКлиент.utils.Dialogs;

namespace ВидеоКлиент.utils.Dialogs
{
 /// <summary>
 /// Базовый класс для любого диалога
 /// </summary>
 public class ДиалогBase : UserControl, IДиалог
 {
  protected System.ComponentModel.Container components = null;

  protected Control parent;
  protected EventHandler fm;
  public DialogResult dialogResult = DialogResult.Cancel;
  #region IДиалог Members

  protected override void Dispose(bool disposing)
  {
   if (disposing)
   {
    if (components != null)
    {
     components.Dispose();
    }
   }
   base.Dispose(disposing);
  }

  public virtual bool Закрыть()
  {
   if (this.parent != null)
   {
    this.parent.Controls.Remove(this);
   }
   if (fm != null)
   {
    // The continuation runs once; clearing it keeps a second Закрыть from calling it again.
    fm(this, EventArgs.Empty);
    fm = null;
   }
   return true;
  }

  public virtual void ShowDialog(Control parent, EventHandler продолжение)
  {
   this.parent = parent;
   this.fm = продолжение;
   if (this.parent != null)
   {
    // A null parent skips adding, and the control is still focused.
    parent.Controls.Add(this);
   }
   this.Focus();
  }

  Size IДиалог.Size
  {
   get
   {
    return base.Size;
   }
   set
   {
    base.Size = value;
   }
  }

  #endregion
 }
}
