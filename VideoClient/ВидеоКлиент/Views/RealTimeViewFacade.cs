/*
 * Adds nothing to ViewFacadeBase and inherits its Closing and CameraRemoved events unchanged.
 */
using System.Windows.Forms;
using CommonControls;
using ВидеоКлиент.Imp;
using ВидеоКлиент.utils;

namespace ВидеоКлиент.Views
{
    class RealTimeViewFacade : ViewFacadeBase
    { }
}
