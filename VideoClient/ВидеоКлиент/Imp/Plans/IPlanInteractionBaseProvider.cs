/*
 * Contracts for plan support: a resolver builds a disposable provider from the servers manager,
 * the view manager and the security policy, and StartPlansActivity starts the provider's work
 * asynchronously.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using vi;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент;
using System.Threading.Tasks;
using ВидеоКлиент.Imp.Макросы;
using ВидеоКлиент.Security;
using ПолитикаБезопасности = ВидеоКлиент.Security.ПолитикаБезопасностиНастраиваемая;

namespace ВидеоКлиент.Imp.Plans
{
    public interface IPlanInteractionBaseProvider: IDisposable
    {
        Task StartPlansActivity();
    }

    public interface IPlansDependencyResolver
    {
        /// <summary>
        /// ПолитикаБезопасности here is the alias for ПолитикаБезопасностиНастраиваемая declared
        /// among the usings.
        /// </summary>
        IPlanInteractionBaseProvider GetPlanDataProvider(IServersManager serverManager, IViewManager viewManager, ПолитикаБезопасности politics);
    }
}
