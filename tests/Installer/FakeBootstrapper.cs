using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using CSBA.Interfaces;

namespace ObsaDex.Tests.Installer
{
    // Stands in for CamtasiaStudioBootstrapperApplication (Burn's engine and the WPF window do not run here): records each call
    // the view models make on ICamtasiaBootstrapperApplication; answers what the test put in Returns (the engine's state) or the default.
    public sealed class FakeBootstrapper : RealProxy
    {
        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<string, object> Returns = new Dictionary<string, object>();

        public FakeBootstrapper() : base(typeof(ICamtasiaBootstrapperApplication)) { }

        public ICamtasiaBootstrapperApplication App => (ICamtasiaBootstrapperApplication)GetTransparentProxy();

        /// <summary>
        /// Each call is logged as "Name(arg1,arg2)" using ToString of the inputs.
        /// </summary>
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(call.MethodName + "(" + string.Join(",", call.InArgs) + ")");
            var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            // Returns is keyed by method name alone, so overloads share an answer; otherwise value
            // types get their default (false for bool), void and references null.
            object value = Returns.TryGetValue(call.MethodName, out var v) ? v : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
