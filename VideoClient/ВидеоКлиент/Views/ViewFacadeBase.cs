/*
 * Implements IView with two events, Closing and CameraRemoved, and public methods that raise them.
 * A raise with no subscribers does nothing. EmptyViewFacade is a subclass with no members of its
 * own.
 */
using System;
using ВидеоКлиент.Imp;
using Domination;
using IView = CommonControls.Interfaces.IView;

namespace ВидеоКлиент.Views
{
    public class ViewFacadeBase : IView
    {
		#region IView Members

		public event Action<IВидеовход> CameraRemoved;
        public event Action<IView> Closing;
        
        #endregion
        public void OnClosing()
        {
            if (Closing != null)
                Closing(this);
        }
        public void OnCamRemoved(IВидеовход cam)
        {
            if (CameraRemoved != null)
                CameraRemoved(cam);
        }
    }

    public class EmptyViewFacade : ViewFacadeBase
    {
    }
}
