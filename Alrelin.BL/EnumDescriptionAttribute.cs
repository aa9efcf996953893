/*
 * Attaches a description, title and short title to enum fields. GetAttribute finds the
 * CorrectionStatus field named by the value's ToString and returns its first such attribute. A
 * value with no named field, or a field lacking the attribute, throws.
 */
using System;
using System.Reflection;
using Alrelin.BL.BD.Channels;


namespace Alrelin.BL
{
  public class EnumDescriptionAttribute : Attribute
  {
    private string _dsc;
    private string _title;
    private string _miniTitle;

    public string Description
    {
      get { return _dsc; }
    }

    public string Title
    {
      get { return _title; }
    }

    public string MiniTitle
    {
      get { return _miniTitle; }
    }

    public EnumDescriptionAttribute(string description, string title, string miniTitle)
    {
      _dsc = description;
      _title = title;
      _miniTitle = miniTitle;
    }

    public static EnumDescriptionAttribute GetAttribute(CorrectionStatus st)
    {
      return (EnumDescriptionAttribute)(typeof(CorrectionStatus).GetField(st.ToString()).GetCustomAttributes(typeof(EnumDescriptionAttribute), true)[0]);
    }
  }
}
