using System;


using vi;

namespace ВидеоКлиент.utils.Convertors
{
  /// <summary>
  /// Summary description for ПоведениеПриПревышенииКвотыConverter.
  /// </summary>
  public class ПоведениеПриПревышенииКвотыConverter : MyMenu.myEnumConverter
  {

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the ПоведениеПриПревышенииКвотыConverter class.
    /// </summary>
    public ПоведениеПриПревышенииКвотыConverter(Type enumType) : base(enumType)
    {
    }
    #endregion

    #region Methods
    /// <summary>
    /// Gets a collection of standard values for the data type.
    /// </summary>
    /// <param name="context">context</param>
    public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
    {
      // The list is shared by every instance and ignores the context, so the grid always offers
      // only these two quota behaviours regardless of which enum type the converter was built for.
      return stdValues;
    }
    #endregion

    #region Data
    /// <summary>
    /// Built once per process; adding a value here changes the choices for every property using
    /// this converter.
    /// </summary>
    private static System.ComponentModel.TypeConverter.StandardValuesCollection stdValues = new System.ComponentModel.TypeConverter.StandardValuesCollection(new ВидеоКлиент.Imp.ПоведениеПриПревышенииКвотыEnum[] { ВидеоКлиент.Imp.ПоведениеПриПревышенииКвотыEnum.Остановить_запись, ВидеоКлиент.Imp.ПоведениеПриПревышенииКвотыEnum.Перезаписывать });
    #endregion
  }


}
