/*
 * Drives a network PTZ camera over HTTP CGI endpoints, exposing each operation as a Begin/End pair
 * whose AsyncResult object is completed from a response callback. Every request goes through
 * sendCommand, which attaches the shared credentials, cookies and optional proxy and tracks one
 * in-flight request that a newer one may abort. Movement, preset and guard commands build a query
 * string, send it and turn the response body or status into completion. The info query chains
 * three requests, each started from the previous one's callback, to fill one AxisCameraInfo. The
 * AXIS_PTZ symbol defined here keeps the conditional log_Debug calls compiled in this file.
 */
#define AXIS_PTZ

using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using commonUtils;
using vi;
using AxisCommon;
using NLog;

namespace AxisService
{
	/// <summary>
	/// One instance holds the connection state for one camera host; all its requests share the same
	/// cookie container, credential cache, proxy and in-flight request slot.
	/// </summary>
	public class AxisCameraConnection : IAxisConnection
	{
		public string Host
		{
			get;
			private set;
		}

		/// <summary>
		/// True once any response has stored a cookie in the shared container, since every request
		/// is sent with that container.
		/// </summary>
		public bool CookiesGiven
		{
			get
			{
				return cookieContainer.Count > 0;
			}
		}

		/// <summary>
		/// When true, which the constructor sets by default, sendCommand aborts the still-running
		/// previous request before starting a new one.
		/// </summary>
		public bool AbortLateRequest
		{
			get;
			set;
		}

		protected static readonly Logger nlog = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Indexed by the direction passed to BeginPanTilt (1 to 9); each entry is the sign applied
		/// to speed for pan and tilt. For example, index 9 gives pan 1 and tilt 1, index 4 gives
		/// pan -1 and tilt 0, and index 5 gives 0 and 0, which sends nothing.
		/// </summary>
		private readonly static int[] panValue = { 0, -1, 0, 1, -1, 0, 1, -1, 0, 1 };
		private readonly static int[] tiltValue = { 0, -1, -1, -1, 0, 0, 0, 1, 1, 1 };

		/// <summary>
		/// Captures three numbers in order: queue position, seconds and period. For the sample body
		/// in beginRequestPTZInternal, "1", "26" and "10000" become QueuePosition 1, Seconds 26 and
		/// QueryPeriod 10000.
		/// </summary>
		private const string PTZRequestPattern = @"<a name=""(?<pos>\d+)""></a><a name=""(?<seconds>\d+)""></a><a name=""(?<period>\d+)""></a>";
		private HttpWebRequest currRequest;
		private CookieContainer cookieContainer;
		private CredentialCache credentialCache;
		private WebProxy proxy;
		private string baseUrl,
			ptzControlUrl,
			ptzConfigUrl,
			paramsUrl,
			ptzQueueUrl,
			ptzParamAuthenticateUrl;
		/// <summary>
		/// Guards currRequest, which is read and written both by callers of sendCommand and by
		/// response callbacks on other threads.
		/// </summary>
		private NamedObject currRequest_SyncRoot = new NamedObject("currRequest_SyncRoot");
		private string камера_ToString;

		/// <summary>
		/// Only builds the endpoint URLs from the host; proxy and credentials are attached by
		/// Create, so instances come from the factory methods.
		/// </summary>
		protected AxisCameraConnection(string camHost)
		{
			Host = camHost;
			baseUrl = "http://" + camHost;
			ptzControlUrl = baseUrl + "/axis-cgi/com/ptz.cgi";
			ptzConfigUrl = baseUrl + "/axis-cgi/com/ptzconfig.cgi";
			paramsUrl = baseUrl + "/axis-cgi/admin/param.cgi";
			ptzQueueUrl = baseUrl + "/axis-cgi/com/ptzqueue.cgi";
			ptzParamAuthenticateUrl = baseUrl + "/axis-cgi/operator/param_authenticate.cgi";
			cookieContainer = new CookieContainer();
			credentialCache = new CredentialCache();
			AbortLateRequest = true;
		}

		public override string ToString()
		{
			return Host;
		}

		/// <summary>
		/// A proxy is set only when proxy_IP is non-empty, and Basic credentials only when username
		/// is non-empty; they are registered for the base URL so that every endpoint under the host
		/// uses them.
		/// </summary>
		public static AxisCameraConnection Create(string camHost, string username, string password,
				string proxy_IP, int proxy_Port)
		{
			var a = new AxisCameraConnection(camHost);
			a.камера_ToString = camHost;
			if (!string.IsNullOrEmpty(proxy_IP))
			{
				a.proxy = new WebProxy(proxy_IP, proxy_Port);
			}
			if (!string.IsNullOrEmpty(username))
			{
				a.credentialCache.Add(new Uri(a.baseUrl), "Basic", new NetworkCredential(username, password));
			}
			return a;
		}

		/// <summary>
		/// Same as the full overload with an empty proxy address, so no proxy is set.
		/// </summary>
		public static AxisCameraConnection Create(string camHost, string username, string password)
		{
			return Create(camHost, username, password, string.Empty, 0);
		}

		/// <summary>
		/// Drops this client from the PTZ control queue without reporting anything: the response is
		/// closed and any failure is swallowed.
		/// </summary>
		public void ReleasePTZ()
		{
			sendCommand(new Uri(ptzQueueUrl + "?control=drop&camera=1"), requestResult =>
			{
				var request = (HttpWebRequest)requestResult.AsyncState;
				try
				{
					((HttpWebResponse)request.EndGetResponse(requestResult)).Close();
				}
				catch (Exception)
				{ }
			});
		}

		/// <summary>
		/// Asks to join the PTZ control queue; the result carries the queue position and timing
		/// parsed from the reply.
		/// </summary>
		public IAsyncResult BeginRequestPTZ(AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResult<PTZQueryResult>(callback, state);

			beginRequestPTZInternal(asyncResult);
			return asyncResult;
		}

		private void beginRequestPTZInternal(AsyncResult<PTZQueryResult> asyncResult)
		{
			sendCommand(new Uri(ptzQueueUrl + "?control=request&camera=1"), requestResult =>
			{
				var request = (HttpWebRequest)requestResult.AsyncState;

				HttpWebResponse response = null;
				try
				{
					response = (HttpWebResponse)request.EndGetResponse(requestResult);
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
					return;
				}

				// An empty query in the response URI is taken as an aborted request: the same
				// request is reissued with the same asyncResult before this response is closed, so
				// the caller still gets exactly one completion.
				if (string.IsNullOrWhiteSpace(response.ResponseUri.Query))
				{
					//запрос был отменён (abort)
					beginRequestPTZInternal(asyncResult);
					response.Close();
					return;
				}

				var content = string.Empty;
				try
				{
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						content = reader.ReadToEnd();
					}
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
					return;
				}
				finally
				{
					response.Close();
				}

				// The camera reports refusals as a body starting with "Error:"; that text,
				// stripped by parseError, becomes the exception message.
				if (content.StartsWith("Error:"))
				{
					asyncResult.SetAsCompleted(new Exception(parseError(content)), false);
					return;
				}

				PTZQueryResult result = null;
				//Время разговора, сек:  20 Период запросов по timestamp, сек:  1
				//Queued requests for camera 1:  <a name="1"></a><a name="26"></a><a name="10000"></a>
				//"    Время разговора, сек:  20 Период запросов по timestamp, сек:  1<br>Queued requests for camera 1:  <a name=\"1\"></a><a name=\"21\"></a><a name=\"10000\"></a>"
				try
				{
					result = parsePTZRequestResponce(content);
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
				}

				asyncResult.SetAsCompleted(result, false);
			});
		}

		public PTZQueryResult EndRequestPTZ(IAsyncResult asyncResult)
		{
			return ((AsyncResult<PTZQueryResult>)asyncResult).EndInvoke();
		}

		/// <summary>
		/// Removes every "Error:" marker and trims only CR and LF from both ends, so the sample
		/// above becomes "User '' is already controlling the PTZ of camera 1 ..." while spaces
		/// stay.
		/// </summary>
		private string parseError(string content)
		{
			//"Error:\r\nUser '' is already controlling the PTZ of camera 1 ...\r\n"
			return content.Replace("Error:", "").Trim('\r', '\n');
		}

		private PTZQueryResult parsePTZRequestResponce(string content)
		{
			var result = new PTZQueryResult();

			//<a name=\"10\"></a><a name=\"26\"></a><a name=\"10000\"></a>
			var regex = new Regex(PTZRequestPattern, RegexOptions.IgnoreCase);
			var match = regex.Match(content);
			// With no match the result keeps its default field values instead of failing;
			// int.Parse cannot fail on the captured text, since the groups contain only digits,
			// though a very long number could overflow.
			if (match.Success)
			{
				result.QueuePosition = int.Parse(match.Groups["pos"].Value);
				result.Seconds = int.Parse(match.Groups["seconds"].Value);
				result.QueryPeriod = int.Parse(match.Groups["period"].Value);
			}

			return result;
		}

		/// <summary>
		/// Moves to a stored preset; completion reports only success or an error message from the
		/// body.
		/// </summary>
		public IAsyncResult BeginGotoPreset(int presetNo, AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResultNoResult(callback, state);

			beginOperation(new Uri(ptzControlUrl + "?camera=1&gotoserverpresetno=" + presetNo), asyncResult);
			return asyncResult;
		}

		/// <summary>
		/// Finishes any operation started through beginOperation or completed early in
		/// BeginPanTilt, BeginZoom or BeginFocus.
		/// </summary>
		public void EndNoResultOperation(IAsyncResult asyncResult)
		{
			((AsyncResultNoResult)asyncResult).EndInvoke();
		}

		/// <summary>
		/// Shared send-and-complete path for commands that return no data: an empty body means
		/// success, a non-empty body is treated as error text.
		/// </summary>
		private void beginOperation(Uri uri, AsyncResultNoResult asyncResult)
		{
			log_Debug($"beginOperation( uri = {uri})");
			sendCommand(
				uri,
				requestResult =>
				{
					log_Debug("beginOperation() response");
					var request = (HttpWebRequest)requestResult.AsyncState;

					HttpWebResponse response = null;
					try
					{
						response = (HttpWebResponse)request.EndGetResponse(requestResult);
					}
					catch (Exception exc)
					{
						log_Debug($"beginOperation() EndGetResponse exception : {exc.Message}");
						asyncResult.SetAsCompleted(exc, false);
						return;
					}

					// Same abort handling as in beginRequestPTZInternal: the same uri is sent
					// again with the same asyncResult.
					if (string.IsNullOrWhiteSpace(response.ResponseUri.Query))
					{
						log_Debug("beginOperation() response.ResponseUri.Query IsNullOrWhiteSpace");
						//запрос был отменён (abort)
						beginOperation(uri, asyncResult);
						response.Close();
						return;
					}

					Exception exception = null;
					string error = string.Empty;
					// Only a positive ContentLength is read; a body of length 0, or an unknown
					// length (-1), leaves exception null, so the operation completes as a success.
					if (response.ContentLength > 0)
					{
						try
						{
							using (var reader = new StreamReader(response.GetResponseStream()))
							{
								error = reader.ReadToEnd();
							}
						}
						catch (Exception exc)
						{
							log_Debug($"beginOperation() reader.ReadToEnd() exception : {exc.Message}");
							asyncResult.SetAsCompleted(exc, false);
							response.Close();
							return;
						}
						exception = new Exception(parseError(error));
					}
					response.Close();
					log_Debug($"beginOperation() parseError({error}) exception : {exception}");
					// A null exception here completes the operation successfully; otherwise
					// EndNoResultOperation will surface the error text.
					asyncResult.SetAsCompleted(exception, false);
				});
		}

		/// <summary>
		/// Stores the current position as a preset through the configuration endpoint, with the
		/// same completion rules as BeginGotoPreset.
		/// </summary>
		public IAsyncResult BeginSetPreset(int presetNo, AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResultNoResult(callback, state);

			beginOperation(new Uri(ptzConfigUrl + "?camera=1&setserverpresetno=" + presetNo), asyncResult);
			return asyncResult;
		}

		/// <summary>
		/// Directions outside 1 to 9 and the centre entry 5 produce no parameters. For example,
		/// direction 3 with speed 150 gives "&amp;rpan=150&amp;rtilt=-150", and direction 6 with
		/// speed 20000 gives rpan clamped to 9999 with no rtilt.
		/// </summary>
		public IAsyncResult BeginPanTilt(int direction, int speed, AsyncCallback callback, object state)
		{
			AsyncResultNoResult asyncResult = new AsyncResultNoResult(callback, state);

			string p = string.Empty;
			if (direction > 0 && direction < 10)
			{
				int rpan = panValue[direction] * speed;
				rpan = Math.Min(9999, Math.Max(-9999, rpan));
				int rtilt = tiltValue[direction] * speed;
				rtilt = Math.Min(9999, Math.Max(-9999, rtilt));
				// Zero components are left out of the query, so a pure horizontal or vertical move
				// sends only one parameter.
				if (rpan != 0)
				{
					p += "&rpan=" + rpan;
				}
				if (rtilt != 0)
				{
					p += "&rtilt=" + rtilt;
				}
			}

			//ничего не делать если ни
			if (p == string.Empty)
			{
				asyncResult.SetAsCompleted(null, true);
				return asyncResult;
			}

			beginOperation(new Uri(ptzControlUrl + "?camera=1" + p), asyncResult);
			return asyncResult;
		}

		private readonly static int rpantiltMax = 9999,
						 rpantiltMin = -9999,
						 rzoomMax = 9999,
						 rzoomMin = -9999,
						 rfocusMax = 9999,
						 rfocusMin = -9999;
		/// <summary>
		/// The relative zoom is direction times speed, clamped to -9999 to 9999. For example,
		/// direction -1 and speed 300 send "&amp;rzoom=-300"; a zero direction or speed completes
		/// at once without a request.
		/// </summary>
		public IAsyncResult BeginZoom(int direction, int speed, AsyncCallback callback, object state)
		{
			AsyncResultNoResult asyncResult = new AsyncResultNoResult(callback, state);

			string p = string.Empty;
			if (direction != 0 && speed != 0)
			{
				int rzoom = direction * speed;
				rzoom = Math.Min(rzoomMax, Math.Max(rzoomMin, rzoom));
				p += "&rzoom=" + rzoom;
			}
			//ничего не делать если ни
			if (p == string.Empty)
			{
				asyncResult.SetAsCompleted(null, true);
				return asyncResult;
			}

			beginOperation(new Uri(ptzControlUrl + "?camera=1" + p), asyncResult);
			return asyncResult;
		}

		/// <summary>
		/// Same scheme as BeginZoom applied to rfocus: direction 2 with speed 6000 gives 12000,
		/// which is clamped to 9999.
		/// </summary>
		public IAsyncResult BeginFocus(int direction, int speed, AsyncCallback callback, object state)
		{
			AsyncResultNoResult asyncResult = new AsyncResultNoResult(callback, state);

			string p = string.Empty;
			if (direction != 0 && speed != 0)
			{
				int rfocus = direction * speed;
				rfocus = Math.Min(rfocusMax, Math.Max(rfocusMin, rfocus));
				p += "&rfocus=" + rfocus;
			}
			//ничего не делать если ни
			if (p == string.Empty)
			{
				asyncResult.SetAsCompleted(null, true);
				return asyncResult;
			}

			beginOperation(new Uri(ptzControlUrl + "?camera=1" + p), asyncResult);
			return asyncResult;
		}

		/// <summary>
		/// Сначала запрашивается информация о камере, затем список пресетов и их последовательность.
		/// </summary>
		public IAsyncResult BeginGetInfo(AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResult<AxisCameraInfo>(callback, state);

			beginGetInfoInternal(asyncResult);
			return asyncResult;
		}

		public AxisCameraInfo EndGetInfo(IAsyncResult asyncResult)
		{
			return ((AsyncResult<AxisCameraInfo>)asyncResult).EndInvoke();
		}

		[Conditional("AXIS_PTZ")]
		protected void log_Debug(string msg)
		{
			nlog.Debug(msg);
		}

		private void sendCommand(Uri uri, AsyncCallback responseHandler)
		{
			// Each command gets a fresh request with pre-sent credentials and no keep-alive,
			// sharing the connection's cookies and credential cache.
			var request = (HttpWebRequest)WebRequest.Create(uri);
			request.Credentials = credentialCache;
			request.CookieContainer = cookieContainer;
			request.UserAgent = "Domination";
			request.PreAuthenticate = true;
			request.KeepAlive = false;
			if (proxy != null)
			{
				request.Proxy = proxy;
			}

			// Only one request is tracked at a time: with AbortLateRequest set, a new command
			// aborts the previous one still in flight, so a rapid series of moves leaves only the
			// latest running. The reference is cleared in the response callback before the handler
			// runs, if it still points to that request.
			using (TimedLock.Lock(currRequest_SyncRoot))
			{
				if (currRequest != null && AbortLateRequest)
				{
					log_Debug($"sendCommand( uri = {uri}) : currRequest.Abort()");
					currRequest.Abort();
				}
				currRequest = request;
			}

			log_Debug($"sendCommand( uri = {uri}) : BeginGetResponse");
			// The request itself is passed as the async state, which is why every response handler
			// casts requestResult.AsyncState back to HttpWebRequest to call EndGetResponse.
			request.BeginGetResponse(
				ar =>
				{
					log_Debug($"sendCommand( uri = {uri}) : response");
					using (TimedLock.Lock(currRequest_SyncRoot))
					{
						if (ReferenceEquals(currRequest, request))
						{
							currRequest = null;
						}
					}
					if (responseHandler != null)
					{
						responseHandler(ar);
					}
				}, request);
		}

		/// <summary>
		/// First step of the info chain: it reads the list of supported commands, then starts
		/// beginGetPresets from inside this callback, so the steps run strictly one after another
		/// on the same asyncResult.
		/// </summary>
		private void beginGetInfoInternal(AsyncResult<AxisCameraInfo> asyncResult)
		{
			sendCommand(new Uri(ptzControlUrl + "?camera=1&info=1"), requestResult =>
			{
				var request = (HttpWebRequest)requestResult.AsyncState;

				HttpWebResponse response = null;

				try
				{
					response = (HttpWebResponse)request.EndGetResponse(requestResult);
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
					return;
				}
				// Unlike the other handlers, a request is taken as aborted here only if the query
				// is empty and the status is also 204 No Content.
				if (string.IsNullOrWhiteSpace(response.ResponseUri.Query)
					&& response.StatusCode == HttpStatusCode.NoContent)
				{
					//запрос был отменён (abort)
					beginGetInfoInternal(asyncResult);
					response.Close();
					return;
				}

				try
				{
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						var camInfo = parseParams(reader);

						// Started while the reader is still open; any exception thrown while
						// parsing or starting the next step completes asyncResult with that error.
						beginGetPresets(camInfo, asyncResult);
					}
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
				}
				finally
				{
					response.Close();
				}
			});
		}

		/// <summary>
		/// Second step of the info chain: it stores the parsed presets on camInfo, then requests
		/// the sequence settings.
		/// </summary>
		private void beginGetPresets(AxisCameraInfo camInfo, AsyncResult<AxisCameraInfo> asyncResult)
		{
			sendCommand(new Uri(this.ptzControlUrl + "?camera=1&query=presetposcam"), requestResult =>
			{
				var request = (HttpWebRequest)requestResult.AsyncState;

				HttpWebResponse response = null;

				try
				{
					response = (HttpWebResponse)request.EndGetResponse(requestResult);
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
					return;
				}

				try
				{
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						camInfo.Presets = parsePresets(reader);
						beginGetPresetsSequence(camInfo, asyncResult);
					}
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
				}
				finally
				{
					response.Close();
				}
			});
		}

		/// <summary>
		/// Last step of the info chain; it is the only step that completes asyncResult with the
		/// finished camInfo.
		/// </summary>
		private void beginGetPresetsSequence(AxisCameraInfo camInfo, AsyncResult<AxisCameraInfo> asyncResult)
		{
			sendCommand(new Uri(paramsUrl + "?action=list&group=Sequence"), requestResult =>
			{
				var request = (HttpWebRequest)requestResult.AsyncState;

				HttpWebResponse response = null;

				try
				{
					response = (HttpWebResponse)request.EndGetResponse(requestResult);
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
					return;
				}

				try
				{
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						parsePresetsSequence(reader, camInfo);
					}
				}
				catch (Exception)
				{
					// A sequence that cannot be read or parsed does not fail GetInfo; the flag is
					// set and camInfo is still returned with the presets it already has.
					camInfo.NoPresetsSequence = true;
				}
				finally
				{
					response.Close();
				}

				asyncResult.SetAsCompleted(camInfo, false);
			});
		}

		/// <summary>
		/// The first pattern reads the random flag of sequence S0; the second reads Type, Number or
		/// Time of each source, e.g. "root.Sequence.S0.Source.S2.Number=3" gives index 2, name
		/// Number and value 3.
		/// </summary>
		private const string randomEnabledPattern = @"root\.Sequence\.S0\.RandomEnabled=(?<value>.+)";
		private const string sourcePattern = @"root\.Sequence\.S0\.Source\.S(?<index>\d+)\.(?<name>Type|Number|Time)=(?<value>.+)";

		/// <summary>
		/// Groups the lines per source index, then copies each preset source's Time onto a preset.
		/// Number is a 1-based position in camInfo.Presets, not the preset's own index: Number 3
		/// with Time 15 sets Presets[2].HoldTimeSec to 15.
		/// </summary>
		private void parsePresetsSequence(StreamReader reader, AxisCameraInfo camInfo)
		{
			var seq = new Dictionary<int, SequenceElement>();

			var randomEnabledRegex = new Regex(randomEnabledPattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			var sourceRegex = new Regex(sourcePattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

			// Reading stops at the end of the stream or at the first empty line; lines that match
			// neither pattern are ignored.
			for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
			{
				var match = randomEnabledRegex.Match(line);
				if (match.Success)
				{
					// Compared case-insensitively, so "Yes" and "YES" also count as enabled; any
					// other value turns it off.
					camInfo.RandomPresets = match.Groups["value"].Value.ToLower() == "yes";
					continue;
				}

				match = sourceRegex.Match(line);
				if (match.Success)
				{
					var index = int.Parse(match.Groups["index"].Value);
					if (!seq.ContainsKey(index))
					{
						seq.Add(index, new SequenceElement());
					}
					var name = match.Groups["name"].Value.ToLower();
					switch (name)
					{
						case "type":
							seq[index].IsPreset = match.Groups["value"].Value.ToLower() == "preset";
							break;
						case "number":
							seq[index].Number = int.Parse(match.Groups["value"].Value);
							break;
						case "time":
							seq[index].Time = int.Parse(match.Groups["value"].Value);
							break;
					}

					continue;
				}
			}

			foreach (var el in seq.Values)
			{
				if (el.IsPreset)
				{
					var ind = el.Number - 1;
					// Non-preset sources and numbers outside the list are skipped without error.
					if (ind >= 0 && ind < camInfo.Presets.Count)
					{
						camInfo.Presets[ind].HoldTimeSec = el.Time;
					}
				}
			}
		}

		/// <summary>
		/// The first line must start with "Available commands", otherwise an exception with that
		/// line is thrown. Each following line sets a capability flag by its prefix, until the end
		/// of the stream or the first empty line.
		/// </summary>
		private AxisCameraInfo parseParams(StreamReader reader)
		{
			var camInfo = new AxisCameraInfo();

			var line = reader.ReadLine();
			if (!line.StartsWith("Available commands"))
				throw new Exception("Ошибка получения информации о конфигурации PTZ: " + line);

			var queryRegex = new Regex(@"query={\.*presetposcam\.*}", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			for (line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
			{
				if (line.StartsWith("gotoserverpresetno="))
				{
					camInfo.AllowGoToPreset = true;
					continue;
				}
#pragma warning disable 168
				var match = queryRegex.Match(line);
#pragma warning restore 168
				if (line.StartsWith("query="))
				{
					camInfo.AllowPresetInfo = true;
					continue;
				}
			}

			return camInfo;
		}

		/// <summary>
		/// The first line must start with "Preset Positions"; each following line of the form
		/// "presetposno3=Gate" adds a preset with index 3 and name "Gate", in response order, and
		/// other lines are skipped.
		/// </summary>
		private IList<AxisCameraPreset> parsePresets(StreamReader reader)
		{
			var presets = new List<AxisCameraPreset>();

			var line = reader.ReadLine();
			if (!line.StartsWith("Preset Positions"))
				throw new Exception("Ошибка получения информации о предпозициях: " + line);

			var posInfoRegex = new Regex("presetposno(?<index>\\d+)=(?<name>.+)", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			for (line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
			{
				var match = posInfoRegex.Match(line);
				if (match.Success)
				{
					presets.Add(new AxisCameraPreset(int.Parse(match.Groups["index"].Value), match.Groups["name"].Value));
					continue;
				}
			}

			return presets;
		}

		/// <summary>
		/// Starts or stops guard tour G0 through the authenticated parameter endpoint. Any other
		/// command value completes at once with an ArgumentException and sends nothing.
		/// </summary>
		public AsyncResult<HttpStatusCode> BeginGuardCommand(GuardCommand cmd, AsyncCallback callback, object state)
		{
			AsyncResult<HttpStatusCode> asyncResult = new AsyncResult<HttpStatusCode>(callback, state);
			string action;
			switch (cmd)
			{
				case GuardCommand.Start:
					action = "Running=yes";
					break;
				case GuardCommand.Stop:
					action = "Running=no";
					break;
				default:
					asyncResult.SetAsCompleted(new ArgumentException("cmd = " + cmd, nameof(cmd)), false);
					return asyncResult;
			}
			sendCommand(new Uri(ptzParamAuthenticateUrl + "?action=update&root.GuardTour.G0." + action), requestResult =>
			{
				var request = (HttpWebRequest)requestResult.AsyncState;
				HttpWebResponse response = null;

				try
				{
					response = (HttpWebResponse)request.EndGetResponse(requestResult);
				}
				catch (Exception exc)
				{
					asyncResult.SetAsCompleted(exc, false);
					return;
				}
				// The body is not read: the result is only the HTTP status, since statuses that
				// HttpWebRequest treats as errors arrive instead as exceptions from
				// EndGetResponse.
				asyncResult.SetAsCompleted(response.StatusCode, false);
				response.Close();
			});

			return asyncResult;
		}

		public HttpStatusCode EndGuardCommand(IAsyncResult asyncResult)
		{
			return ((AsyncResult<HttpStatusCode>)asyncResult).EndInvoke();
		}
	}

	/// <summary>
	/// One source of sequence S0 as parsed by parsePresetsSequence; properties stay at their
	/// defaults when the matching line is absent.
	/// </summary>
	internal class SequenceElement
	{
		public bool IsPreset { get; internal set; }
		public int Number { get; internal set; }
		public int Time { get; internal set; }
	}
}
