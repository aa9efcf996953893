using System;
using System.Windows.Forms;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;
using MyMenu;
using vi;

namespace ВидеоКлиент.Логика
{
  /// <summary>
  /// Handles a camera being dropped on a view button: it goes into a free cell of that view or of
  /// the current view panel.
  /// </summary>
  public class МеханизмНатягиванияКамерыВЗначокВида
  {
    private ScrollableToolBox toolbar;
    private TProject project;
    Func<DragEventArgs, IВидеовход> извлечьКамеру;
    Func<ВидType> getCurrentView;
    Action<IВидеовход> добавитьВСвободнуюЯчейку_VideoPanel;
    public МеханизмНатягиванияКамерыВЗначокВида(ScrollableToolBox toolbar, TProject project,
      Func<ВидType> getCurrentView,
      Func<DragEventArgs, IВидеовход> извлечьКамеру, 
      Action<IВидеовход> добавитьВСвободнуюЯчейку_VideoPanel)
    {
      this.toolbar = toolbar;
      this.project = project;
      this.извлечьКамеру = извлечьКамеру;
      this.getCurrentView = getCurrentView;
      this.добавитьВСвободнуюЯчейку_VideoPanel = добавитьВСвободнуюЯчейку_VideoPanel;
      toolbar.DragEnter += toolbar_DragEnter;
      toolbar.DragDrop += toolbar_DragDrop;
    }

    void toolbar_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
    {
      IВидеовход камера = извлечьКамеру(e);
      if (камера == null || !Helpers.КамераВключёнаИДостаточноПрав(камера))
        return;
      int index = toolbar.найтиКнопкуПоКоординате_ScreenCoords(e.X);
      if (index < 0) return;
      ВидType toolbarView = (ВидType)toolbar.Buttons[index].Tag;
      // The button's Tag may hold no view, so the drop is ignored.
      if (toolbarView == null) return;//проект добавлен, но вида в проекте нет. баг в VideoInspector-е?

      ВидType currentView = getCurrentView();
      // Views are matched by name; the current view is filled through the panel so the change
      // shows at once.
      if (currentView != null && currentView.имя == toolbarView.имя)
      {
        //если текущий вид является видом с кнопки, то добавим в свободную ячейку
        добавитьВСвободнуюЯчейку_VideoPanel(камера);
        return;
      }
      //иначе на другом виде добавим в свободную ячейку
      добавитьВСвободнуюЯчейку_Project(project, toolbarView, камера);
    }

    void добавитьВСвободнуюЯчейку_Project(TProject project, ВидType вид, IВидеовход камера)
    {
      // The view is read again from the project so cells and flags are current.
      вид = project.GetViewAttributes((string)вид.имя);
      // A camera already present in the view is not added a second time.
      if (findCellWithCam(project, вид, камера) != null)
        return;
      CellType cell = findFreeCell(project, вид);
      if (cell == null) return;
      cell.host = камера.Host;
      cell.source = камера.ПорядковыйНомер;

      project.SetCell((string)вид.имя, cell);
      // A view that is not live also gets an archive filter for the camera marker.
      if (!вид.вРеальномВремени)
        project.SetFilter((string)вид.имя, камера.Маркер, (int)ВидеоКлиент.utils.ФильтрПростойEnum.Всё);
    }

    CellType findCellWithCam(TProject project, ВидType вид, IВидеовход камера)
    {
      CellType cell;//перебираем все ячейки, и находим 1-ю камеру соответствующую входному параметру
      for (int i = 0; i < вид.числоЯчеек; i++)
        if (project.GetCellAttributes((string)вид.имя, i, out cell))
          if (cell.host == камера.Host)
            if (cell.source == камера.ПорядковыйНомер)
              return cell;//камера найдена возвращаем её
      return null;
    }

    static CellType findFreeCell(TProject project, ВидType вид)
    {
      CellType cell;//перебираем все ячейки, и находим 1-ю пустую (без вида)
      for (int i = 0; i < вид.числоЯчеек; i++)
      {
        // When no cell attributes come back (the profile gives no cell), a blank cell with only its number set is used.
        if (!project.GetCellAttributes((string)вид.имя, i, out cell))
        {
          return new CellType { cell_no = i };//ячейка пустая, установим номер
        }
        // A negative source marks a cell with no camera.
        if (cell.source < 0) return cell;
      }
      return null; //все ячейки заняты
    }


    private void toolbar_DragEnter(object sender, DragEventArgs e)
    {
      IВидеовход камера = извлечьКамеру(e);
      if (камера == null || !Helpers.КамераВключёнаИДостаточноПрав(камера))
        return;

      e.Effect = e.AllowedEffect;
      try
      {
        Cursor.Current = MyCursors.CamDrag;
      }
      catch { }
    }
  }
}
