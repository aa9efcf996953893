using System.Collections.Generic;
using ВидеоКлиент.utils.Editors.События;
using System.Collections;

namespace ВидеоКлиент.utils.Dialogs
{
 public class СписокГорячихКлавишService : IСписокГорячихКлавиш
 {
  #region IСписокГорячихКлавиш Members

  public IDictionary СписокГорячихКлавиш
  {
   get {
    // Reads the list live from the main form on each access: the keys taken, each under itself.
    var список = new Hashtable();
    foreach (var клавиша in главнаяФорма.ГлавнаяФорма.СписокГорячихКлавиш)
     список[клавиша] = клавиша;
    return список;
   }
  }
  #endregion
 }
}
