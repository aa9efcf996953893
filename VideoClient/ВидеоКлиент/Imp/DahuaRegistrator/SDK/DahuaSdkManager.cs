/*
 * Reads and writes a camera's motion-detection settings by sending raw HTTP/1.0 GET requests to
 * the device's configManager CGI, relayed through the server's pass-through interaction manager.
 * LoginAsync fetches one channel's configuration text, and ParseConnectData must then be called
 * with that body to build two MotionDetectionConfig copies: an untouched original and a changed
 * copy that the getters read and the setters edit. SaveParams and SaveDetectorsZones run
 * SaveAsync, which sends only the fields whose changed value differs from the original. Both
 * request paths retry once after a 401, choosing Digest or Basic authentication from the
 * challenge. Logout clears the parsed state, so getters and setters need ParseConnectData again
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using vi;

namespace ВидеоКлиент.Imp.DahuaRegistrator.SDK
{
    public sealed class DahuaSdkManager
    {
        private readonly ILogSystem _logSystem;
        private readonly IPКамера _camera;
        /// <summary>
        /// Path with no channel index; LoginAsync appends "[channel]" so the device returns only
        /// that channel's MotionDetect table.
        /// </summary>
        private readonly string _getMotionDetectString = @"/cgi-bin/configManager.cgi?action=getConfig&name=MotionDetect";
        /// <summary>
        /// Base setConfig path; ConstructSaveUri appends each changed setting as "&amp;key=value"
        /// after it.
        /// </summary>
        private readonly string _setMotionDetectString = @"/cgi-bin/configManager.cgi?action=setConfig";
        /// <summary>
        /// Baseline parsed from the device; it is compared with the changed copy to decide which
        /// fields a save sends, and neither save method updates it.
        /// </summary>
        private MotionDetectionConfig _motionDetectionConfigOriginal;
        /// <summary>
        /// Working copy that the getters read and the setters edit; parsed from the same text as
        /// the original, so it starts equal to it.
        /// </summary>
        private MotionDetectionConfig _motionDetectionConfigChanged;
        /// <summary>
        /// Set from the most recent 401 challenge and reset by Logout.
        /// </summary>
        private bool _isDigestAuth;
        public int ILevel;

        /// <summary>
        /// Counts the original config's Region entries, so it is 0 when the device returned no
        /// Region rows and throws before ParseConnectData or after Logout.
        /// </summary>
        public int MaskRowsCount
        {
            get
            {
                return _motionDetectionConfigOriginal.Region.Length;
            }
        }
        /// <summary>
        /// Fixed at 22 and not read from the device configuration.
        /// </summary>
        public int MaskColsCount = 22;

        /// <summary>
        /// Only stores the camera and log sink; no request is made until LoginAsync.
        /// </summary>
        public DahuaSdkManager(IPКамера cam, ILogSystem logSystem)
        {
            _logSystem = logSystem;
            _camera = cam;
        }

        /// <summary>
        /// Casts the stored Level number straight to the enum without range checking; a Level
        /// missing from the parsed text yields 1.
        /// </summary>
        public ВидеоКлиент.utils.Convertors.ZenrorixRegSensLevel GetCommonSensitivity()
        {
            return (ВидеоКлиент.utils.Convertors.ZenrorixRegSensLevel)_motionDetectionConfigChanged.CommonSensetive;
        }

        /// <summary>
        /// Reads the changed copy, so it reports edits that have not been saved yet.
        /// </summary>
        public bool GetDetectorEnabled()
        {
            return _motionDetectionConfigChanged.Enable;
        }

        /// <summary>
        /// The detector's region array must have at least as many entries as the original Region,
        /// because GetRegionChangesLevels indexes it up to the original's length.
        /// </summary>
        public void SetDetectorsZones(int id, Детектор detector)
        {
            var regions = detector.дваДетектора.Тревога.Область;
            _motionDetectionConfigChanged.Region = regions;
        }

        /// <summary>
        /// Sends only region rows that differ from the original; the outcome is reported through
        /// the log, not returned to the caller.
        /// </summary>
        public async void SaveDetectorsZones(int channelId)
        {
            try
            {
                var response = await SaveAsync(channelId, DahuaParametres.DetectorZones).ConfigureAwait(false);
                // The body is compared exactly with "OK"; any other body is turned into an
                // exception so the generic catch logs the failure message.
                if (response == "OK")
                {
                    _logSystem.log_добавитьСобытие(new Событие("Настройки канала энкодера Dahua успешно применены", ТипСобытияEnum.Информация));
                }
                else
                    throw new Exception();
            }
            catch (AggregateException ea)
            {
                // Reached when the relayed request task faults: its .Result inside SaveAsync
                // throws an AggregateException, and await unwraps only the outer task's exception.
                // Nothing is logged if there is no inner exception.
                if (ea.InnerException != null)
                {
                    var ex = ea.InnerException;
                    _logSystem.log_добавитьСобытие(new Событие("Ошибка сохранения настроек канала энкодера Dahua", ТипСобытияEnum.Важное));
                }
            }
            catch (DahuaRegLoginException loginEx)
            {
                _logSystem.log_добавитьСобытие(new Событие(loginEx.ErrorMessage, ТипСобытияEnum.Информация));
            }
            catch (Exception)
            {
                _logSystem.log_добавитьСобытие(new Событие("Ошибка сохранения настроек канала энкодера Dahua", ТипСобытияEnum.Важное));
            }
        }

        /// <summary>
        /// No range checking; the values reach the device only when SaveParams sends them.
        /// </summary>
        public void SetDetectorMaskParams(int localSensetivity, int threshold)
        {
            _motionDetectionConfigChanged.LocalSensitive = localSensetivity;
            _motionDetectionConfigChanged.Threshold = threshold;
        }

        public void SetParams(bool enabled)
        {
            _motionDetectionConfigChanged.Enable = enabled;
        }

        /// <summary>
        /// Sends changed zones, Enable, Sensitive and Threshold; CommonSensetivity is not in these
        /// flags, so a changed Level is never sent from here.
        /// </summary>
        public async void SaveParams(int id)
        {
            try
            {
                var response = await SaveAsync(id, DahuaParametres.DetectorZones | DahuaParametres.IsEnabled | DahuaParametres.LocalSensetivity | DahuaParametres.Threshold).ConfigureAwait(false);
                if (response == "OK")
                {
                    _logSystem.log_добавитьСобытие(new Событие("Настройки канала энкодера Dahua успешно применены", ТипСобытияEnum.Информация));
                }
                else
                    throw new Exception();
            }
            catch (AggregateException ea)
            {
                if (ea.InnerException != null)
                {
                    var ex = ea.InnerException;
                    _logSystem.log_добавитьСобытие(new Событие("Ошибка сохранения настроек канала энкодера Dahua", ТипСобытияEnum.Важное));
                }
            }
            catch (DahuaRegLoginException loginEx)
            {
                _logSystem.log_добавитьСобытие(new Событие(loginEx.ErrorMessage, ТипСобытияEnum.Информация));
            }
            catch (Exception)
            {
                _logSystem.log_добавитьСобытие(new Событие("Ошибка сохранения настроек канала энкодера Dahua", ТипСобытияEnum.Важное));
            }
        }

        /// <summary>
        /// Runs on a task started by Factory.StartNew and blocks on each relayed request's Result.
        /// The first request carries no credentials; 200 returns the body, 401 triggers one
        /// authenticated retry, any other status throws. Example: if only Region[3] changed to 5 on
        /// channel 0, the request line is "GET
        /// /cgi-bin/configManager.cgi?action=setConfig&amp;MotionDetect[0].MotionDetectWindow[0].Region[3]=5
        /// HTTP/1.0".
        /// </summary>
        private Task<string> SaveAsync(int channelId, DahuaParametres parametres)
        {
            return Task<string>.Factory.StartNew(() =>
            {
                // When nothing differs from the original, the list is empty and the bare setConfig
                // path is still sent.
                var paramList = ConstructUriWithParams(channelId, parametres);                
                var macro = _camera.Сервер.passThroughTheServerInteractionManager;
                // The absolute URL names the camera's own IP for the relay; the request bytes
                // themselves carry only the path.
                var serverEndpoint = new Uri(ConstructSetConfigUriString(channelId), UriKind.RelativeOrAbsolute);
                                
                var request = ConstructSetConfigRawRequest(_setMotionDetectString, paramList);
                // Encoding.ASCII turns every non-ASCII character into '?', so the request line can
                // hold only ASCII text.
                var requestBytes = StringASCIIToByteArray(request);
                var serverCommand = macro.HttpRequestThroughTheServerAsync(serverEndpoint, requestBytes, _camera.ПорядковыйНомер);

                // A zero-length reply from the relay is treated as a network failure rather than
                // parsed.
                var responceBytes = serverCommand.Result;
                if (responceBytes.Length == 0)
                {
                    throw new Exception("Connection network error");
                }
                string responceToRead = ByteArrayToUtf8String(responceBytes);

                int code = GetResultCode(responceToRead);
                switch (code)
                {
                    case 200:
                        return GetResponseBody(responceToRead);
                    case 401: //UnAuthorized
                        // Decides Digest versus Basic from the WWW-Authenticate header of this 401
                        // reply.
                        _isDigestAuth = IsDigestAuth(responceToRead);
                        // The cast throws InvalidCastException if the camera's account is of
                        // another type.
                        var pass = (УчётнаяЗаписьНаIPКамере)_camera.УчётнаяЗапись;
                        var login = pass.Имя;
                        var password = pass.ПолучитьПароль();

                        string initialRequest;
                        if (_isDigestAuth)
                        {
                            // The Digest URI must equal the path in the request line, because the
                            // device hashes the path it actually received.
                            var query = ConstructSaveUri(_setMotionDetectString, paramList);
                            var header = new DigestHeader();
                            header.Realm = GrabHeaderVar("realm", responceToRead);
                            header.Nonce = GrabHeaderVar("nonce", responceToRead);
                            header.QoP = DigestHeader.ParseQoP(GrabHeaderVar("qop", responceToRead));
                            header.Algorithm = DigestAlgorithm.MD5;
                            header.Method = "GET";
                            header.UserName = login;
                            header.Uri = query;
                            // Each retry starts a fresh nonce count and a random cnonce from
                            // 123400 to 9999998, since Random.Next excludes its upper bound.
                            header.NounceCounter = 0;
                            header.CnonceDate = DateTime.Now;
                            var rnd = new Random();
                            var cnonce = rnd.Next(123400, 9999999);
                            header.Cnonce = cnonce.ToString();
                            header.Password = password;
                            string headerAuth = header.GetHttpHeader(query);

                            // The retry carries only the Authorization header and no Host or
                            // Connection header.
                            initialRequest = "GET " + query + " HTTP/1.0\r\nAuthorization: " + headerAuth + "\r\n\r\n";
                            var isCyr = Regex.IsMatch(initialRequest, @"\p{IsCyrillic}");
                            var data = StringASCIIToByteArray(initialRequest);
                            var dataResult = macro.HttpRequestThroughTheServerAsync(serverEndpoint, data, _camera.ПорядковыйНомер).Result;
                            if (dataResult.Length == 0)
                            {
                                throw new Exception("Connection network error");
                            }
                            var responceToReadNew = ByteArrayToUtf8String(dataResult);
                            var codeNew = GetResultCode(responceToReadNew);

                            switch (codeNew)
                            {
                                case 200:
                                    // The authenticated body is trimmed, so a reply ending in a
                                    // line break still compares equal to "OK".
                                    return GetResponseBody(responceToReadNew).Trim();
                                case 401:
                                    // A second 401 means the credentials were rejected; callers
                                    // catch this exception type separately and log its message.
                                    throw new DahuaRegLoginException(codeNew, "Ошибка авторизации пользователя. Неверный логин или пароль.");
                                case 404:
                                    throw new DahuaRegLoginException(codeNew, "Ошибка авторизации пользователя. 404 : Запрашиваемый ресурс не найден.");
                                default:
                                    throw new Exception("Connection network error");
                            }//switch
                        }
                        else //Basic auth
                        {
                            // Basic credentials go in every retried request, together with a
                            // Keep-Alive header.
                            var query = ConstructSaveUri(_setMotionDetectString, paramList);
                            var requestB = ConstructBasicAuthRawRequest(query, login, password);
                            var requestBytesB = StringASCIIToByteArray(requestB);

                            var serverCommandB = macro.HttpRequestThroughTheServerAsync(serverEndpoint, requestBytesB, _camera.ПорядковыйНомер);
                            var responceBytesB = serverCommandB.Result;
                            if (responceBytesB.Length == 0)
                            {
                                throw new Exception("Connection network error");
                            }
                            string responceToReadB = ByteArrayToUtf8String(responceBytesB);
                            int codeB = GetResultCode(responceToReadB);
                            switch (codeB)
                            {
                                case 200:
                                    return GetResponseBody(responceToReadB).Trim();
                                case 401:
                                    throw new DahuaRegLoginException(codeB, "Ошибка авторизации пользователя. Неверный логин или пароль.");
                                case 404:
                                    throw new DahuaRegLoginException(codeB, "Ошибка авторизации пользователя. 404 : Запрашиваемый ресурс не найден.");
                                default:
                                    throw new Exception("Connection network error");
                            }//switch
                        }
                    // Any first status other than 200 or 401, for example 404 or 500, is reported
                    // as a network error.
                    default:
                        throw new Exception("Connection network error");
                }//switch
            });
        }

        /// <summary>
        /// Builds the "key=value" pairs for a save, each key prefixed with
        /// "MotionDetect[channel].". A field is added only when its flag is set and the changed
        /// value differs from the original. Example: channel 2 with Enable changed from false to
        /// true gives ("MotionDetect[2].Enable", "true").
        /// </summary>
        private List<Tuple<string, string>> ConstructUriWithParams(int channelId, DahuaParametres parametres)
        {
            var head = string.Format("MotionDetect[{0}].", channelId);
            var paramList = new List<Tuple<string, string>>();
            if (parametres.HasFlag(DahuaParametres.DetectorZones))
            {
                var changesLevels = GetRegionChangesLevels();
                if (changesLevels != null && changesLevels.Length > 0)
                {
                    // One pair per changed region row, each value written as a decimal integer.
                    paramList.AddRange(changesLevels.Select(index => Tuple.Create(head + string.Format("MotionDetectWindow[0].Region[{0}]", index), _motionDetectionConfigChanged.Region[index].ToString())));
                }
            }
            if (parametres.HasFlag(DahuaParametres.IsEnabled) && _motionDetectionConfigChanged.Enable != _motionDetectionConfigOriginal.Enable)
            {
                // Lower-cased because bool.ToString yields "True" or "False".
                paramList.Add(Tuple.Create(head + "Enable", _motionDetectionConfigChanged.Enable.ToString().ToLowerInvariant()));
            }
            if (parametres.HasFlag(DahuaParametres.CommonSensetivity) && _motionDetectionConfigChanged.CommonSensetive != _motionDetectionConfigOriginal.CommonSensetive)
            {
                paramList.Add(Tuple.Create(head + "Level", _motionDetectionConfigChanged.CommonSensetive.ToString()));
            }
            if (parametres.HasFlag(DahuaParametres.Threshold) && _motionDetectionConfigChanged.Threshold != _motionDetectionConfigOriginal.Threshold)
            {
                paramList.Add(Tuple.Create(head + "MotionDetectWindow[0].Threshold", _motionDetectionConfigChanged.Threshold.ToString()));
            }
            if (parametres.HasFlag(DahuaParametres.LocalSensetivity) && _motionDetectionConfigChanged.LocalSensitive != _motionDetectionConfigOriginal.LocalSensitive)
            {
                paramList.Add(Tuple.Create(head + "MotionDetectWindow[0].Sensitive", _motionDetectionConfigChanged.LocalSensitive.ToString()));
            }
            return paramList;
        }

        /// <summary>
        /// A request with no headers at all, used for the first, unauthenticated attempt.
        /// </summary>
        private string ConstructSetConfigRawRequest(string setMotionDetectString, IEnumerable<Tuple<string, string>> param)
        {
            var uri = ConstructSaveUri(setMotionDetectString, param);
            return "GET " + uri + " HTTP/1.0\r\n\r\n";
        }

        /// <summary>
        /// Values and keys are appended without URL escaping; the base path already contains '?',
        /// so every pair starts with '&amp;'.
        /// </summary>
        private string ConstructSaveUri(string setMotionDetectString, IEnumerable<Tuple<string, string>> param)
        {
            var builder = new StringBuilder();
            builder.Append(setMotionDetectString);
            foreach (var p in param)
            {
                builder.Append("&" + p.Item1 + "=" + p.Item2);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Walks the original's length and compares element by element. Example: original [0,5,0]
        /// and changed [0,5,7] give [2]. A shorter changed array throws IndexOutOfRangeException;
        /// entries beyond the original's length are ignored.
        /// </summary>
        private int[] GetRegionChangesLevels()
        {
            var levelsList = new List<int>();
            for (int i = 0; i < _motionDetectionConfigOriginal.Region.Length; i++)
            {
                if (_motionDetectionConfigOriginal.Region[i] != _motionDetectionConfigChanged.Region[i])
                {
                    levelsList.Add(i);
                }
            }
            return levelsList.ToArray();
        }

        /// <summary>
        /// Fetches one channel's MotionDetect configuration and returns the raw response body;
        /// callers pass it to ParseConnectData, which this method does not call itself.
        /// Authentication follows the same unauthenticated first attempt and single retry as
        /// SaveAsync.
        /// </summary>
        public Task<string> LoginAsync(int channelId)
        {
            return Task<string>.Factory.StartNew(() =>
            {
                var macro = _camera.Сервер.passThroughTheServerInteractionManager;
                // The channel appears only in the request path, not in this endpoint URL.
                var serverEndpoint = new Uri(ConstructGetConfigUriString(channelId), UriKind.RelativeOrAbsolute);
                // Example: channel 1 gives
                // "/cgi-bin/configManager.cgi?action=getConfig&name=MotionDetect[1]".
                var getMotionDetectChannelString = _getMotionDetectString + string.Format("[{0}]", channelId);

                //check is DigestAuth
                var request = ConstructSimpleRawRequest(getMotionDetectChannelString);
                var requestBytes = StringASCIIToByteArray(request);
                var command = macro.HttpRequestThroughTheServerAsync(serverEndpoint, requestBytes, _camera.ПорядковыйНомер);
                var bytes = command.Result;
                if (bytes.Length == 0)
                {
                    throw new Exception("Connection network error");
                }
                string authString = ByteArrayToUtf8String(bytes);

                int code = GetResultCode(authString);
                switch (code)
                {
                    case 200:
                        return GetResponseBody(authString);
                    case 401: //UnAuthorized
                        _isDigestAuth = IsDigestAuth(authString);
                        var pass = (УчётнаяЗаписьНаIPКамере)_camera.УчётнаяЗапись;
                        var login = pass.Имя;
                        var password = pass.ПолучитьПароль();

                        string initialRequest;
                        if (_isDigestAuth)
                        {
                            var header = new DigestHeader();
                            header.Realm = GrabHeaderVar("realm", authString);
                            header.Nonce = GrabHeaderVar("nonce", authString);
                            header.QoP = DigestHeader.ParseQoP(GrabHeaderVar("qop", authString));
                            header.Algorithm = DigestAlgorithm.MD5;
                            header.Method = "GET";
                            header.UserName = login;
                            // The Digest URI matches the request-line path exactly, channel index
                            // included.
                            header.Uri = getMotionDetectChannelString;
                            header.NounceCounter = 0;
                            header.CnonceDate = DateTime.Now;
                            var rnd = new Random();
                            var cnonce = rnd.Next(123400, 9999999);
                            header.Cnonce = cnonce.ToString();
                            header.Password = password;
                            string headerAuth = header.GetHttpHeader(getMotionDetectChannelString);

                            initialRequest = "GET " + getMotionDetectChannelString + " HTTP/1.0\r\nAuthorization: " + headerAuth + "\r\n\r\n";
                            var isCyr = Regex.IsMatch(initialRequest, @"\p{IsCyrillic}");
                            var data = StringASCIIToByteArray(initialRequest);
                            var cmd = macro.HttpRequestThroughTheServerAsync(serverEndpoint, data, _camera.ПорядковыйНомер);
                            var dataResult = cmd.Result;
                            if (dataResult.Length == 0)
                            {
                                throw new Exception("Connection network error");
                            }
                            var authString2 = ByteArrayToUtf8String(dataResult);
                            var code2 = GetResultCode(authString2);

                            switch (code2)
                            {
                                case 200:
                                    return GetResponseBody(authString2);
                                case 401:
                                    throw new DahuaRegLoginException(code2, "Ошибка авторизации пользователя. Неверный логин или пароль.");
                                case 404:
                                    throw new DahuaRegLoginException(code2, "Ошибка авторизации пользователя. 404 : Запрашиваемый ресурс не найден.");
                                default:
                                    throw new Exception("Connection network error");
                            }//switch
                        }
                        else //Basic auth
                        {
                            // Unlike the save path, the login retry reuses the channel path
                            // directly as the Basic request URI.
                            initialRequest = ConstructBasicAuthRawRequest(getMotionDetectChannelString, login, password);
                            var data = StringASCIIToByteArray(initialRequest);
                            var cmd = macro.HttpRequestThroughTheServerAsync(serverEndpoint, data, _camera.ПорядковыйНомер);
                            var dataResult = cmd.Result;
                            if (dataResult.Length == 0)
                            {
                                throw new Exception("Connection network error");
                            }
                            var authString2 = ByteArrayToUtf8String(dataResult);
                            var code2 = GetResultCode(authString2);

                            switch (code2)
                            {
                                case 200:
                                    return GetResponseBody(authString2);
                                case 401:
                                    throw new DahuaRegLoginException(code2, "Ошибка авторизации пользователя. Неверный логин или пароль.");
                                case 404:
                                    throw new DahuaRegLoginException(code2, "Ошибка авторизации пользователя. 404 : Запрашиваемый ресурс не найден.");
                                default:
                                    throw new Exception("Connection network error");
                            }//switch
                        }
                    default:
                        throw new Exception("Connection network error");
                }//switch
            });
        }

        /// <summary>
        /// Returns the text between the first blank line and the next one, untrimmed. A response
        /// with no blank line throws IndexOutOfRangeException, and a body containing another
        /// "\r\n\r\n" is cut there.
        /// </summary>
        private string GetResponseBody(string authDigestParsed)
        {
            return authDigestParsed.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None)[1];
        }

        /// <summary>
        /// Finds the first parameter="value" pair anywhere in the response text; the value must be
        /// in double quotes. The parameter is placed in the pattern unescaped, and a missing one
        /// throws ApplicationException, which callers log as a generic failure.
        /// </summary>
        private static string GrabHeaderVar(string parameter, string header)
        {
            var regEx = new Regex(parameter + "=\"([^\"]*)\"");
            var match = regEx.Match(header);

            if (!match.Success)
                throw new ApplicationException("Header " + parameter + " not found");

            return match.Groups[1].Value;
        }

        /// <summary>
        /// Reads the text after the first "Authenticate: ", as in a WWW-Authenticate header, and
        /// checks whether the scheme begins with "Digest". The match is case-sensitive, and a reply
        /// without that header throws IndexOutOfRangeException.
        /// </summary>
        private bool IsDigestAuth(string simpleParsed)
        {
            var result = simpleParsed.Split(new[] { "Authenticate: " }, StringSplitOptions.None)[1].Trim();

            if (result.StartsWith("Digest"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Example: "HTTP/1.0 401 Unauthorized" splits after "HTTP/1." into "0 401
        /// Unauthorized...", skipping one character and trimming gives "401 Unauthorized...", and
        /// the first three characters give 401. This assumes a one-digit minor version and a
        /// three-digit status code.
        /// </summary>
        private int GetResultCode(string simpleParsed)
        {
            var result = new String(simpleParsed.Split(new[] { "HTTP/1." }, StringSplitOptions.None)[1].Skip(1).ToArray()).Trim();
            var code = Convert.ToInt32(result[0].ToString() + result[1].ToString() + result[2].ToString());
            return code;
        }

        /// <summary>
        /// Responses are decoded as UTF-8 even though requests are encoded as ASCII.
        /// </summary>
        private string ByteArrayToUtf8String(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        private byte[] StringASCIIToByteArray(string data)
        {
            return Encoding.ASCII.GetBytes(data);
        }

        private byte[] StringUtf8ToByteArray(string data)
        {
            return Encoding.UTF8.GetBytes(data);
        }

        /// <summary>
        /// Builds the absolute getConfig URL from the camera's direct IP address.
        /// </summary>
        private string ConstructGetConfigUriString(int channelId)
        {
            var uri = new StringBuilder();
            uri.Append(@"http://");
            uri.Append(_camera.IPDirectly);
            uri.Append(@"/cgi-bin/configManager.cgi?action=getConfig&name=MotionDetect");

            return uri.ToString();
        }

        /// <summary>
        /// Builds the absolute setConfig URL for the relay; the changed parameters travel only in
        /// the request bytes.
        /// </summary>
        private string ConstructSetConfigUriString(int channelId)
        {
            var uri = new StringBuilder();
            uri.Append(@"http://");
            uri.Append(_camera.IPDirectly);
            uri.Append(_setMotionDetectString);
            return uri.ToString();
        }

        private string ConstructSimpleRawRequest(string uri)
        {
            return @"GET " + uri + " HTTP/1.0\r\n\r\n";
        }

        /// <summary>
        /// Credentials are encoded as UTF-8 "login:password" in Base64; for example login "a" and
        /// password "b" give "YTpi".
        /// </summary>
        private string ConstructBasicAuthRawRequest(string uri, string login, string password)
        {
            var auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password));
            return @"GET " + uri +
                        @" HTTP/1.0" + "\r\nConnection: Keep-Alive\r\nAuthorization: Basic " + auth + "\r\n\r\n";
        }

        /// <summary>
        /// After this, every getter and setter and MaskRowsCount throw NullReferenceException until
        /// ParseConnectData runs again.
        /// </summary>
        public void Logout()
        {
            _motionDetectionConfigOriginal = null;
            _motionDetectionConfigChanged = null;
            _isDigestAuth = false;
        }

        /// <summary>
        /// Returns the changed copy's array itself, so a caller that modifies it alters what the
        /// next save sends.
        /// </summary>
        public int[] GetMotionMask()
        {
            return _motionDetectionConfigChanged.Region;
        }

        /// <summary>
        /// Each copy parses the same text separately into its own arrays, so later edits to the
        /// changed copy leave the original untouched.
        /// </summary>
        public void ParseConnectData(string data, int channelId)
        {
            _motionDetectionConfigOriginal = new MotionDetectionConfig(channelId, data);
            _motionDetectionConfigChanged = new MotionDetectionConfig(channelId, data);
        }

        public int GetLocalSensitivity()
        {
            return _motionDetectionConfigChanged.LocalSensitive;
        }

        public int GetThreshold()
        {
            return _motionDetectionConfigChanged.Threshold;
        }

        /// <summary>
        /// Byte-sized flags that SaveParams and SaveDetectorsZones combine with | and
        /// ConstructUriWithParams tests with HasFlag.
        /// </summary>
        [Flags]
        private enum DahuaParametres: byte
        {
            DetectorZones = 1,
            IsEnabled = 2,
            CommonSensetivity = 4,
            LocalSensetivity = 8,
            Threshold = 16
        }

        /// <summary>
        /// Holds one channel's motion-detection values parsed from the device's
        /// "table.MotionDetect[channel].key=value" text lines.
        /// </summary>
        private sealed class MotionDetectionConfig
        {

            public MotionDetectionConfig(int cameraId, string configStringView)
            {
                Parse(configStringView, cameraId);
            }

            /// <summary>
            /// Keeps only the lines for this channel and reads each field by its key prefix, taking
            /// the text after the first '='. A missing or unreadable field falls back to a default:
            /// Enable false, Level, Threshold and Sensitive 1.
            /// </summary>
            private void Parse(string configStringView, int channelId)
            {
                // The closing bracket in the prefix keeps channel 1 from also matching lines for
                // channel 10.
                var tempArray = configStringView.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where(row => row.StartsWith(String.Format("table.MotionDetect[{0}]", channelId))).ToArray();

                try
                {
                    // First throws when the key is absent, and the catch then applies the default.
                    var enabled = tempArray.First(row => row.StartsWith(String.Format("table.MotionDetect[{0}].Enable", channelId))).Split(new[] { "=" }, StringSplitOptions.None);
                    Enable = Convert.ToBoolean(enabled[1]);
                } catch (Exception) { Enable = false; }

                try
                {
                    var commonSensetivity = tempArray.First(row => row.StartsWith(String.Format("table.MotionDetect[{0}].Level", channelId))).Split(new[] { "=" }, StringSplitOptions.None);
                    CommonSensetive = Convert.ToInt32(commonSensetivity[1]);
                } catch (Exception) { CommonSensetive = 1; }

                try
                {
                    var threshold = tempArray.First(row => row.StartsWith(String.Format("table.MotionDetect[{0}].MotionDetectWindow[0].Threshold", channelId))).Split(new[] { "=" }, StringSplitOptions.None);
                    Threshold = Convert.ToInt32(threshold[1]);
                } catch (Exception) { Threshold = 1; }

                try
                {
                    var localSensetivity = tempArray.First(row => row.StartsWith(String.Format("table.MotionDetect[{0}].MotionDetectWindow[0].Sensitive", channelId))).Split(new[] { "=" }, StringSplitOptions.None);
                    LocalSensitive = Convert.ToInt32(localSensetivity[1]);
                } catch (Exception) { LocalSensitive = 1; }
                
                try
                {
                    // Region rows are taken in the order the device lists them, not by the index
                    // in their brackets. No matching rows give an empty array without an
                    // exception; the 18-element zero array is used only when a value fails to
                    // convert.
                    var regionRows = tempArray.Where(row => row.StartsWith(String.Format("table.MotionDetect[{0}].MotionDetectWindow[0].Region", channelId))).ToArray();
                    Region = new int[regionRows.Length];
                    for (int i = 0; i < regionRows.Length; i++)
                    {
                        // Example: "table.MotionDetect[0].MotionDetectWindow[0].Region[4]=1023"
                        // stores 1023 at the fifth position.
                        var r = regionRows[i].Split(new[] { "=" }, StringSplitOptions.None)[1];
                        Region[i] = Convert.ToInt32(r);
                    }
                }
                catch (Exception) { Region = new int[18]; }
            }

            public bool Enable { get; set; }
            public int CommonSensetive { get; set; }
            public int Threshold { get; set; }
            public int LocalSensitive { get; set; }
            public int[] Region { get; set; }
        }
    }
}
