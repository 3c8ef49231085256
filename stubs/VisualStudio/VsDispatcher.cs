// A stand-in for Visual Studio: hands the add-in Visual Studio's real interfaces by forwarding
// each interface call to the same-named member of a plain class of this stand-in.
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VsStandIn
{
    public class VsDispatcher : RealProxy, IRemotingTypeInfo
    {
        private object _target;

        private VsDispatcher(object target)
            : base(typeof(IDisposable))
        {
            _target = target;
        }

        /// <summary>
        /// A proxy that casts to any Visual Studio interface and forwards to the plain object.
        /// </summary>
        public static object Wrap(object target)
        {
            return target == null ? null : new VsDispatcher(target).GetTransparentProxy();
        }

        private static object unwrap(object value)
        {
            VsDispatcher dispatcher = (value != null && RemotingServices.IsTransparentProxy(value)) ? RemotingServices.GetRealProxy(value) as VsDispatcher : null;
            return dispatcher == null ? value : dispatcher._target;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = unwrap(args[i]);
            }

            MethodInfo method = _target.GetType().GetMethod(call.MethodName);
            if (method == null)
            {
                return new ReturnMessage(new MissingMethodException(_target.GetType().Name, call.MethodName), call);
            }

            try
            {
                object result = method.Invoke(_target, args);
                if (result != null && result.GetType().Assembly == typeof(VsDispatcher).Assembly)
                {
                    result = Wrap(result);
                }
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }

        #region IRemotingTypeInfo Members
        public string TypeName
        {
            get { return _target.GetType().FullName; }
            set { }
        }

        public bool CanCastTo(Type fromType, object o)
        {
            // Every cast succeeds here. A Visual Studio object instead throws InvalidCastException
            // when cast to an interface it does not implement. Here, a member the plain class
            // lacks fails only when it is called, with MissingMethodException.
            return true;
        }
        #endregion
    }
}
