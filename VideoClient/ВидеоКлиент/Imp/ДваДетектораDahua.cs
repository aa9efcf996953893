/*
 * A Dahua flavour of the PRO two-detector channel: it hides Grade from the property grid and uses
 * a Dahua editor for SlowFPS. It also builds a Dahua zone-drawing binding and a Dahua alarm
 * detector in place of the base ones, and caps grade at 15, slow FPS at 25 and fast FPS at 26.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Editors;



namespace ВидеоКлиент.Imp
{
	public class ДваДетектораDahua : ДваДетектораPRO
    {
	   public new const int Slow_FPS_Max = 25;
		
	
	    [Browsable(false)]
		public new int Grade
		{
		    get
			{
				return base.Grade;
			}
			set
			{
				base.Grade = value;
			}
        }
		
		[TypeConverter(typeof(DetectorFPMSConvertor))]
		[Editor(typeof(SlowFPSEditorDahua),typeof(System.Drawing.Design.UITypeEditor))]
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
		
		[Description("Установка чувствительности и редактирование зон детекции")]
		[DisplayName("Зоны")]
		public override РисованиеСвязка Рисование 
        {
        	get {
                return base.Рисование;
            }
            // Assignments are discarded, so the property grid can open the zone editor but cannot
            // replace the binding object.
            set {
            }
        }
		
		public ДваДетектораDahua(Видеовход камера,IВременнаяЗона временная_зона):base(камера,временная_зона)
        {
        }
        
        protected override РисованиеСвязка new_РисованиеСвязка()
		{
		   return new РисованиеСвязкаDahua(this);
		}
			
		public override void создатьДетекторы()
		{
		    // Called through the base type's creation path; both detector fields must be set here
		    // because nothing else in this class assigns them.
		    детекторДвижения     = new ДетекторДвиженияСЗонами(this);
		    детекторТревоги      = new ДетекторТревогиDahua(this);
        }
		
		
        public override int GradeMax
        {
          get { return 15; }
        }
        
        public override int SlowFPSMax
        {
        	 get{return Slow_FPS_Max;}
        }
        
        public override int FastFPSMax
        {
         	get{return 26;}
        }
        
        public override int[] SlowFPSValues
        {
        	get
        	{
        		// Guards the division below; with FastFPS at 0 the only choice offered is a single
        		// 0.
        		if(FastFPS==0)
        		{
        			return new int[1];
        		}
        		// Offers slow rates as multiples of FastFPS up to SlowFPSMax, e.g. FastFPS 7 gives
        		// n = 25/7+1 = 4 and values 0, 7, 14, 21; FastFPS 26 gives n = 1 and only 0.
        		int n = SlowFPSMax / FastFPS + 1;
        		int[] ar = new int[n];
        		for(int i=0;i<n;i++)
        		{
        			ar[i] = Math.Min(FastFPS * i,SlowFPSMax);
        		}
        		return ar;
        	}
        }
        
    }
}
