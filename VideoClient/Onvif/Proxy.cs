/*
 * Turns calls on an ONVIF service interface into SOAP text sent through a caller-supplied post
 * function. Create collects the operations to send unsigned and returns a transparent proxy, and
 * each call on it lands in Invoke. Invoke checks for a Task<T> return and starts SendAsync closed
 * over T. SendAsync derives the action, serializes the request with SerializeBody, asks for the
 * camera time only for signed calls, and posts the HTTP text built by HTTPOnvifCommandsPreparer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Onvif
{
    /// <summary>
    /// Makes a client of the ONVIF service contract T whose calls go as SOAP over the server:
    /// each call's message contract is written into an envelope (signed with the account at the
    /// camera's time), posted to the service path xAddr, and the answer is read back with
    /// SoapSerializator, so a SOAP fault comes out as the code's exception.
    /// </summary>
    public static class Proxy<T> where T : class
    {
        /// <param name="anonymousOperations">Operations sent without the security header (the
        /// camera's clock is read this way before any digest can be made).</param>
        public static T Create(Uri uri, NetworkCredential account, string xAddr, Func<Task<DateTime>> getCameraDateTime,
            Func<string, Task<string>> postRequest, params Expression<Func<T, Task>>[] anonymousOperations)
        {
            // Only lambdas whose body is a method call count, and any other body is dropped
            // silently. Names carry no parameters and keep the Async suffix, to match method.Name
            // in SendAsync, so listing one overload makes every overload of that name unsigned.
            var anonymous = new HashSet<string>(anonymousOperations
                .Select(op => op.Body as MethodCallExpression)
                .Where(call => call != null)
                .Select(call => call.Method.Name));
            var proxy = new OnvifServiceProxy(typeof(T), uri, account, xAddr, getCameraDateTime, postRequest, anonymous);
            // RealProxy accepts only interfaces or MarshalByRefObject types, so T is a service
            // interface; every member call on the returned object goes to Invoke.
            return (T)proxy.GetTransparentProxy();
        }
    }

    internal class OnvifServiceProxy : RealProxy
    {
        /// <summary>
        /// One serializer per request type: an XmlSerializer built with an XmlRootAttribute is not
        /// cached by the framework and emits a new assembly each time, so building one per call
        /// would keep growing memory.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> RequestSerializers = new ConcurrentDictionary<Type, XmlSerializer>();
        private static readonly MethodInfo SendMethod = typeof(OnvifServiceProxy).GetMethod(nameof(SendAsync), BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly Uri _uri;
        private readonly NetworkCredential _account;
        private readonly string _xAddr;
        private readonly Func<Task<DateTime>> _getCameraDateTime;
        private readonly Func<string, Task<string>> _postRequest;
        private readonly HashSet<string> _anonymousOperations;

        public OnvifServiceProxy(Type contract, Uri uri, NetworkCredential account, string xAddr, Func<Task<DateTime>> getCameraDateTime,
            Func<string, Task<string>> postRequest, HashSet<string> anonymousOperations)
            : base(contract)
        {
            _uri = uri;
            _account = account;
            _xAddr = xAddr;
            _getCameraDateTime = getCameraDateTime;
            _postRequest = postRequest;
            _anonymousOperations = anonymousOperations;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            try
            {
                // Other return types are refused; the exception travels back in the ReturnMessage
                // and is thrown at the caller's call site.
                if (!method.ReturnType.IsGenericType || method.ReturnType.GetGenericTypeDefinition() != typeof(Task<>))
                    throw new NotSupportedException("Only the asynchronous operations of " + method.DeclaringType.Name + " are served.");
                var responseType = method.ReturnType.GetGenericArguments()[0];
                // The first argument is the message-contract request. The Task<TResponse> becomes
                // the call's return value, so awaiting the proxy call awaits both the post and the
                // parse.
                var task = SendMethod.MakeGenericMethod(responseType).Invoke(this, new[] { call.Args[0], method });
                return new ReturnMessage(task, null, 0, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }

        private async Task<TResponse> SendAsync<TResponse>(object request, MethodInfo method)
        {
            var operation = method.GetCustomAttributes(typeof(OperationContractAttribute), false).Cast<OperationContractAttribute>().FirstOrDefault();
            var contract = method.DeclaringType.GetCustomAttributes(typeof(ServiceContractAttribute), false).Cast<ServiceContractAttribute>().FirstOrDefault();
            // Example: GetAnalyticsModulesAsync drops its five-letter suffix and becomes
            // GetAnalyticsModules. When the OperationContract has no Action, the action is the
            // contract namespace, a slash and that name.
            var operationName = method.Name.EndsWith("Async") ? method.Name.Substring(0, method.Name.Length - 5) : method.Name;
            var action = operation?.Action ?? (contract?.Namespace + "/" + operationName);

            // A null request becomes a new instance of the parameter type, which therefore needs a
            // public parameterless constructor.
            var body = SerializeBody(request ?? Activator.CreateInstance(method.GetParameters()[0].ParameterType));
            var anonymous = _account == null || _anonymousOperations.Contains(method.Name);
            // Unsigned calls skip the time query, so the camera's clock can be read before any
            // digest exists. DateTime.MinValue is not used, because Envelope ignores the time when
            // there is no account.
            var cameraTime = anonymous ? DateTime.MinValue : await _getCameraDateTime().ConfigureAwait(false);
            var envelope = HTTPOnvifCommandsPreparer.Envelope(body, anonymous ? null : _account, cameraTime);
            var httpRequest = HTTPOnvifCommandsPreparer.HttpPost(_uri, UriUtils.GetAbsoluteUri(_xAddr), action, envelope);

            var response = await _postRequest(httpRequest).ConfigureAwait(false);
            return SoapSerializator.DeserializeOnvifDataResponse<TResponse>(response);
        }

        /// <summary>
        /// Writes a message contract as its wrapper element with the body members inside.
        /// </summary>
        internal static string SerializeBody(object request)
        {
            var serializer = RequestSerializers.GetOrAdd(request.GetType(), type =>
            {
                // First throws for a type without MessageContractAttribute. WrapperName and
                // WrapperNamespace become the root element, e.g. GetAnalyticsModules in the
                // analytics namespace.
                var contract = type.GetCustomAttributes(typeof(MessageContractAttribute), false).Cast<MessageContractAttribute>().First();
                return new XmlSerializer(type, new XmlRootAttribute(contract.WrapperName) { Namespace = contract.WrapperNamespace });
            });
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("tt", Services.OnvifNamespaces.Schema);
            var text = new StringBuilder();
            // No XML declaration is written, because the text goes inside the envelope's Body,
            // where a declaration would break the document.
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                serializer.Serialize(writer, request, namespaces);
            return text.ToString();
        }
    }
}
