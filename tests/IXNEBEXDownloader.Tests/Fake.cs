using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace IXNEBEXDownloader.Tests
{
    /// <summary>
    /// A stand-in for a device interface: each call goes to the handler by method name (with its
    /// arguments, where out values are written); a call it does not answer returns the default.
    /// It casts to any interface, as a device that also updates its firmware does.
    /// </summary>
    internal class Fake : RealProxy, IRemotingTypeInfo
    {
        private readonly Func<string, object[], object> handler;

        private Fake(Type type, Func<string, object[], object> handler) : base(type)
        {
            this.handler = handler;
        }

        public static T Of<T>(Func<string, object[], object> handler)
        {
            return (T)new Fake(typeof(T), handler).GetTransparentProxy();
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return true;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            object result = handler(call.MethodName, args);
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            if (result == null && returnType.IsValueType && returnType != typeof(void))
            {
                result = Activator.CreateInstance(returnType);
            }
            return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
