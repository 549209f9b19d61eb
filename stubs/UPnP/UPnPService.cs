// Stand-in for OpenSource.UPnP.UPnPService and UPnPArgument (UPnP.dll), written from the callers in MDPush
// and TORBENIX.Gui: a local service runs its actions on the instance object by reflection; a service of a device found
// by UPnPSmartControlPoint posts the action to that device's control URL and reads the answer back.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace OpenSource.UPnP
{
    public class UPnPArgument
    {
        public UPnPArgument(string name, object value)
        {
            Name = name;
            DataValue = value;
        }

        public string Name { get; private set; }
        public object DataValue { get; set; }
    }

    public class UPnPService
    {
        private readonly object instance;
        private readonly Uri controlUrl;
        private readonly System.Collections.Generic.List<string> methods = new System.Collections.Generic.List<string>();

        public UPnPService(double version, string serviceId, string serviceType, bool isStandard, object instance)
        {
            Version = version;
            ServiceID = serviceId;
            ServiceURN = serviceType;
            this.instance = instance;
        }

        internal UPnPService(string serviceId, string serviceType, Uri controlUrl)
        {
            ServiceID = serviceId;
            ServiceURN = serviceType;
            this.controlUrl = controlUrl;
        }

        public double Version { get; private set; }
        public string ServiceID { get; private set; }
        public string ServiceURN { get; private set; }
        public UPnPDevice ParentDevice { get; internal set; }

        public void AddMethod(string methodName)
        {
            if (instance.GetType().GetMethod(methodName) == null)
            {
                throw new ArgumentException("No public method " + methodName + " on " + instance.GetType().Name);
            }
            methods.Add(methodName);
        }

        /// <summary>Runs the action with named arguments and returns its return value (as text when remote).</summary>
        public object InvokeSync(string action, UPnPArgument[] args)
        {
            var call = new XElement("action", new XAttribute("name", action),
                args.Select(a => new XElement("argument", new XAttribute("name", a.Name), Text(a.DataValue))));
            return (string)Call(call).Element("return");
        }

        /// <summary>Runs the action with positional arguments; out arguments are written back into args, the return value into result.</summary>
        public void InvokeSyncEx(string action, object[] args, out string result)
        {
            var call = new XElement("action", new XAttribute("name", action),
                args.Select(a => new XElement("argument", a == null ? null : new XAttribute("value", Text(a)))));
            var reply = Call(call);
            var outs = reply.Elements("argument").ToArray();
            for (int i = 0; i < args.Length && i < outs.Length; i++)
            {
                if (outs[i].Attribute("value") != null)
                {
                    args[i] = (string)outs[i].Attribute("value");
                }
            }
            result = (string)reply.Element("return");
        }

        private XElement Call(XElement call)
        {
            if (controlUrl == null)
            {
                return Answer(call);
            }
            // The action goes out as this stub's own XML in a plain POST (UploadString uses POST),
            // not as the SOAP envelope with a SOAPACTION header that UPnP control uses, so a real
            // UPnP device would not understand it; the reply is read back in the same format.
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                return XElement.Parse(web.UploadString(controlUrl, call.ToString()));
            }
        }

        /// <summary>Runs a call on the local instance: arguments are matched by name, or by position where they have none.</summary>
        internal XElement Answer(XElement call)
        {
            string action = (string)call.Attribute("name");
            if (!methods.Contains(action))
            {
                throw new InvalidOperationException("Unknown action " + action);
            }
            MethodInfo method = instance.GetType().GetMethod(action);
            ParameterInfo[] parameters = method.GetParameters();
            var given = call.Elements("argument").ToArray();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                var named = given.FirstOrDefault(g => (string)g.Attribute("name") == parameters[i].Name);
                var arg = named ?? (i < given.Length && given[i].Attribute("name") == null ? given[i] : null);
                string text = arg == null ? null : ((string)arg.Attribute("value") ?? (arg.Attribute("name") != null ? arg.Value : null));
                Type type = parameters[i].ParameterType.IsByRef ? parameters[i].ParameterType.GetElementType() : parameters[i].ParameterType;
                values[i] = text == null || parameters[i].IsOut ? null : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            object result = method.Invoke(instance, values);
            return new XElement("reply",
                values.Select((v, i) => new XElement("argument",
                    parameters[i].ParameterType.IsByRef && v != null ? new XAttribute("value", Text(v)) : null)),
                result == null ? null : new XElement("return", Text(result)));
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
