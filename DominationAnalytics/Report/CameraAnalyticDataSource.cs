/*
 * Sources that in/out counts for a camera can be taken from. Each Description attribute holds the
 * display text for that choice.
 */
using System.ComponentModel;
using NetVideo.Analytics.SDK;

namespace DominationAnalytics.Report
{
    public enum CameraAnalyticDataSource
    {
        [Description("Данные камеры")]
        CameraInOut,

        [Description("Данные камеры (инверсия)")]
        CameraInOutInverse,


        [Description("Данные сервера Domination")]
        DominationInOut,

        [Description("Данные сервера аналитики")]
        ServerAnalyticsInOut,
    }
}
