// Stands in for the remote-UI WebSocket server of the maker's library (not in this tree), on
// websocket-sharp. It listens on this machine (127.0.0.1) at the given port, path "/", and speaks
// plain JSON text messages:
//   request   {"id":1,"control":"IProgramControl","method":"GetProgramInfo","args":[123]}
//             control: IDtvControl, IWindowControl, IProgramControl, IReservationControl or
//             IContentManageControl; args: the method's in-parameters in order (trailing optional ones
//             may be left out); enums are numbers, data objects have the fields of Ixtevik.WebSocket.Data.
//   response  {"id":1,"result":true,"out":{"program":{...},"errorInfo":""}}
//             result: the return value (null for void); out: each out-parameter by name (a Stream as
//             base64 bytes); or {"id":1,"error":"text"} when the call could not be made.
//   notice    {"control":"IReservationControl","event":"ReservationUpdate","args":[{...}]}
//             sent to every connected client for each event of the registered controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Ixtevik.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Ixtevik.WebSocket
{
    public class WebSocketServer
    {
        private const string Category = "[WebSocket]";
        private const string ServicePath = "/";

        private readonly IPixLogger logger_;
        private WebSocketSharp.Server.WebSocketServer server_;

        public WebSocketServer(IPixLogger logger, int port)
        {
            logger_ = logger;
            PortNumber = port;
        }

        /// <summary>The port the server listens on.</summary>
        public int PortNumber { get; private set; }

        /// <summary>Starts listening and sending the registered controls' notifications.</summary>
        public void Start()
        {
            if (server_ != null)
            {
                return;
            }
            server_ = new WebSocketSharp.Server.WebSocketServer(IPAddress.Loopback, PortNumber);
            server_.AddWebSocketService<ControlSession>(ServicePath, session => session.Server = this);
            server_.Start();
            DTVAccess.Notification += OnNotification;
            logger_.Info(string.Format("[INFO] WebSocketServer started, port:{0}", PortNumber), Category);
        }

        /// <summary>Closes every connection and stops listening.</summary>
        public void Stop()
        {
            if (server_ == null)
            {
                return;
            }
            DTVAccess.Notification -= OnNotification;
            server_.Stop();
            server_ = null;
            logger_.Info(string.Format("[INFO] WebSocketServer stopped, port:{0}", PortNumber), Category);
        }

        private void OnNotification(string control, string eventName, ReadOnlyCollection<object> args)
        {
            var server = server_;
            if (server == null)
            {
                return;
            }
            try
            {
                var notice = new JObject
                {
                    ["control"] = control,
                    ["event"] = eventName,
                    ["args"] = args == null ? new JArray() : new JArray(args.Select(ToJson)),
                };
                server.WebSocketServices[ServicePath].Sessions.Broadcast(notice.ToString(Formatting.None));
            }
            catch (Exception ex)
            {
                logger_.Error(string.Format("[EXCEPTION] Notification {0}.{1}: {2}", control, eventName, ex), Category);
            }
        }

        /// <summary>Answers one request: calls the method on the registered control.</summary>
        internal string Answer(string message)
        {
            JToken id = null;
            try
            {
                JObject request = JObject.Parse(message);
                id = request["id"];
                string controlName = (string)request["control"];
                string methodName = (string)request["method"];
                JArray args = request["args"] as JArray ?? new JArray();

                Type interfaceType;
                object control = DTVAccess.GetControl(controlName, out interfaceType);
                if (control == null)
                {
                    return Error(id, string.Format("No control {0} is registered.", controlName));
                }

                foreach (MethodInfo method in interfaceType.GetMethods().Where(m => m.Name == methodName))
                {
                    object[] parameters;
                    if (!TryBind(method, args, out parameters))
                    {
                        continue;
                    }
                    object result;
                    try
                    {
                        result = method.Invoke(control, parameters);
                    }
                    catch (TargetInvocationException ex)
                    {
                        logger_.Error(string.Format("[EXCEPTION] {0}.{1}: {2}", controlName, methodName, ex.InnerException), Category);
                        return Error(id, ex.InnerException.Message);
                    }
                    var outs = new JObject();
                    ParameterInfo[] infos = method.GetParameters();
                    for (int i = 0; i < infos.Length; i++)
                    {
                        if (infos[i].IsOut)
                        {
                            outs[infos[i].Name] = ToJson(parameters[i]);
                        }
                    }
                    var response = new JObject
                    {
                        ["id"] = id,
                        ["result"] = ToJson(result),
                        ["out"] = outs,
                    };
                    return response.ToString(Formatting.None);
                }
                return Error(id, string.Format("{0} has no method {1} taking these arguments.", controlName, methodName));
            }
            catch (JsonException ex)
            {
                return Error(id, "Not a request: " + ex.Message);
            }
            catch (Exception ex)
            {
                logger_.Error(string.Format("[EXCEPTION] Request {0}: {1}", message, ex), Category);
                return Error(id, ex.Message);
            }
        }

        // The in-parameters from the arguments (missing trailing ones take their defaults); false when
        // the arguments do not fit this overload.
        private static bool TryBind(MethodInfo method, JArray args, out object[] parameters)
        {
            ParameterInfo[] infos = method.GetParameters();
            parameters = new object[infos.Length];
            int next = 0;
            try
            {
                for (int i = 0; i < infos.Length; i++)
                {
                    if (infos[i].IsOut)
                    {
                        continue;
                    }
                    if (next < args.Count)
                    {
                        parameters[i] = args[next++].ToObject(infos[i].ParameterType);
                    }
                    else if (infos[i].IsOptional)
                    {
                        parameters[i] = infos[i].DefaultValue;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // An argument that does not convert to its parameter's type: not this overload.
                return false;
            }
            return next == args.Count;
        }

        private static JToken ToJson(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            if (value is Stream stream)
            {
                using (var memory = new MemoryStream())
                {
                    if (stream.CanSeek)
                    {
                        stream.Position = 0;
                    }
                    stream.CopyTo(memory);
                    return new JValue(memory.ToArray());
                }
            }
            return JToken.FromObject(value);
        }

        private static string Error(JToken id, string error)
        {
            return new JObject { ["id"] = id, ["error"] = error }.ToString(Formatting.None);
        }

        /// <summary>One client's connection.</summary>
        private class ControlSession : WebSocketBehavior
        {
            internal WebSocketServer Server { get; set; }

            protected override void OnMessage(MessageEventArgs e)
            {
                if (e.IsText)
                {
                    Send(Server.Answer(e.Data));
                }
            }
        }
    }
}
