/*
 * Process-wide static state: the current IDominationControl, two public flags, and a parameterless
 * TEST event that StartTest raises.
 */
#region usinngs

using System;
using System.Windows.Forms;
using Alrelin.BL.BD;
using Domination;

#endregion

namespace Alrelin.BL.Global
{
	public abstract class Global
	{
		#region Fields

		private static IDominationControl _iDomControl;

		public static bool autoConfigFixBug;

	    public static bool serverInTrey;

	    #endregion Fields
#region События

        public delegate void TESTHandler();

        public static event TESTHandler TEST;

        #endregion

		/// <summary>
		/// Reading before any value is set throws instead of returning null, so a set must come
		/// before every read; assigning null brings the throw back.
		/// </summary>
		public static IDominationControl IDominationControl
		{
            get
            {
                if (_iDomControl == null)
                { throw new Exception("IDominationControl == null"); }
                return _iDomControl;
            }

            set
            {
                _iDomControl = value;
            }
		}

        /// <summary>
        /// Raises TEST synchronously on the calling thread, and does nothing when there are no
        /// subscribers.
        /// </summary>
        public static void StartTest()
        {
            if (TEST!= null)
                TEST();
        }
	}
}
