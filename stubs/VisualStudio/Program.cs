// Stand-in for Visual Studio, the add-in's host, which can't be had here. It loads the add-in that
// PluginForJS.AddIn names, plays the few parts of the IDE's automation model (EnvDTE) that the
// add-in calls and shows the add-in's tool window. Start: devenv FOLDER [FILE].
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;

namespace VisualStudio
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Dte dte = new Dte(args[0]);
            dte.LoadAddIn();
            if (args.Length > 1)
                dte.OpenFile(null, Path.GetFullPath(args[1]));
            Application.Run(dte.ToolWindow);
        }
    }

    /// <summary>
    /// Hands out an object of this program as any EnvDTE interface: each call is forwarded to the
    /// object's public member of the same name, and what that returns is handed out the same way.
    /// </summary>
    public class ComProxy : RealProxy, IRemotingTypeInfo
    {
        private readonly object target;

        private ComProxy(object target) : base(typeof(MarshalByRefObject))
        {
            this.target = target;
        }

        public static object Wrap(object target)
        {
            if (target == null || target.GetType().Assembly != typeof(ComProxy).Assembly)
                return target;
            return new ComProxy(target).GetTransparentProxy();
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsInterface;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            MethodInfo method = this.target.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == call.MethodName && m.GetParameters().Length == args.Length);
            if (method == null)
                return new ReturnMessage(new MissingMethodException(this.target.GetType().Name, call.MethodName), call);
            try
            {
                object result = Wrap(method.Invoke(this.target, args));
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }
    }
}
