/*
 * Collects camera numbers from setting names and reports which cameras that have a ".mediatype"
 * setting lack a ".url" or ".url2" setting. ProcessValue records only names that
 * ФильтрНастроек.этоНастройкаКамеры accepts as camera settings, and GetResult turns the gaps into
 * setting names to query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ВидеоКлиент.Логика.ИпортЭкспортКонфигурации
{
    public class IPCamsWithoutUrlsDetector
    {
        readonly HashSet<int> ipCams = new HashSet<int>();
        readonly HashSet<int> camsWithUrl = new HashSet<int>();
        readonly HashSet<int> camsWithUrl2 = new HashSet<int>();

        public void ProcessValue(string настройка)
        {
            int номерКамеры;
            if(!ФильтрНастроек.этоНастройкаКамеры(настройка, out номерКамеры))
                return;

            if(настройка.EndsWith(".mediatype"))
                ipCams.Add(номерКамеры);
            if (настройка.EndsWith(".url"))
                camsWithUrl.Add(номерКамеры);
            if (настройка.EndsWith(".url2"))
                camsWithUrl2.Add(номерКамеры);
        }

        /// <summary>
        /// The result is lazy. Example: with mediatype for cameras 1 and 3 and url only for camera
        /// 1, it yields "video.input.[3].url", then a url2 name for each of 1 and 3 that has no
        /// url2. Url names come first.
        /// </summary>
        public IEnumerable<string> GetResult()
        {
            IEnumerable<string> urlNeeded = ipCams.Except(camsWithUrl).Select(camIndex => "video.input.[" + camIndex + "].url");
            IEnumerable<string> url2Needed = ipCams.Except(camsWithUrl2).Select(camIndex => "video.input.[" + camIndex + "].url2");

            return urlNeeded.Concat(url2Needed);
        }
    }
}
