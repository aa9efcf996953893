using ВидеоКлиент.Imp;

namespace DominationAnalytics.PluginLogic
{
    /// <summary>
    /// A server of the client's tree whose realtime analytics events the plug-in can start and stop taking
    /// (ContextMenuExtender's OnStartServerGetRtAnalytics / OnStopServerGetRtAnalytics name it).
    /// </summary>
    public interface IServerWithRtEvents : IСервер
    {
    }
}
