/*
 * Variant that keeps fast FPS on the alarm detector itself and hides slow FPS from the grid,
 * clearing it whenever fast FPS changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Editors;



namespace ВидеоКлиент.Imp
{
	public class ДваДетектораDahuaNew : ДваДетектораDahua
    {
      	public override int FastFPS
      	{
      		get
      		{
      			// Assumes Тревога is a ДетекторТревогиPRO; any other type throws
      			// InvalidCastException here and in the setter.
      			return ((ДетекторТревогиPRO)(object)Тревога).FastFPS;
      		}
      		set
      		{
      			((ДетекторТревогиPRO)(object)Тревога).FastFPS = value;
      			// A nonzero slow rate chosen for the old fast rate is dropped back to 0.
      			if(SlowFPS!=0)
      			{
      				SlowFPS = 0;
      			}
      		}
      		
      	}
      	
      	[Browsable(false)]
      	public override int SlowFPS
      	{
      		get
      		{
      			return base.SlowFPS;
      		}
      		set
      		{
      			base.SlowFPS = value;
      		}
      	}
		public ДваДетектораDahuaNew(Видеовход камера,IВременнаяЗона временная_зона):base(камера,временная_зона)
        {
        }
    }
}
