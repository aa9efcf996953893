/*
 * Limits buffer-overflow warnings for one camera. Each Check reads the watcher's two flags,
 * I-frame and delta-frame. For each flag that is set, it logs a warning event against the camera,
 * at most once every two minutes per flag. It then resets the watcher.
 */
namespace ВидеоКлиент.Imp
{
    using System;
    using vi;

    public class ServerSideBuffersOverflowReporter
    {
        private static readonly TimeSpan logInterval = TimeSpan.FromMinutes(2);
        private readonly ILogSystem logSystem;
        private readonly Видеовход camera;
        private DateTime iFrameLogTime;
        private DateTime deltaFrameLogTime;

        public ServerSideBuffersOverflowReporter(ILogSystem logSystem, Видеовход camera)
        {
            this.logSystem = logSystem;
            this.camera = camera;
            // MinValue makes the first flagged Check log at once, since any current time is more
            // than two minutes past it.
            iFrameLogTime = DateTime.MinValue;
            deltaFrameLogTime = DateTime.MinValue;
        }

        public void Check(IBuffersOverflowWatcher buffersOverflowWatcher)
        {
            var now = DateTime.Now;
            // The gap must be strictly greater than two minutes. After a log at t = 0 s, a flag
            // seen at 90 s is skipped, and one seen at 121 s is logged.
            if (buffersOverflowWatcher.WasIFrameLimitReached && now.Subtract(iFrameLogTime) > logInterval)
            {
                var message = $"Размер I-кадра на камере '{camera}' на сервере '{camera.Сервер}' близок к предельному размеру буфера. Уменьшите качество видео, иначе возможны пропуски кадров.";
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.WARNING, camera.Маркер, null));
                iFrameLogTime = now;
            }

            if (buffersOverflowWatcher.WasDeltaFrameLimitReached && now.Subtract(deltaFrameLogTime) > logInterval)
            {
                var message = $"Суммарный размер дельта-кадров на камере '{camera}' на сервере '{camera.Сервер}' близок к предельному размеру буфера. Уменьшите качество видео или увеличьте число I-кадров, иначе возможны пропуски кадров.";
                logSystem.log_добавитьСобытие(new Событие(message, ТипСобытияEnum.WARNING, camera.Маркер, null));
                deltaFrameLogTime = now;
            }

            // The reset runs whether or not anything was logged, so a flag suppressed by the
            // interval is discarded. Only a limit reached again after the reset counts on the next
            // Check.
            buffersOverflowWatcher.Reset();
        }
    }
}
