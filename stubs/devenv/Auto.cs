// Part of the stand-in for the Visual Studio IDE (see Host.cs): one proxy class stands for every
// automation object. It answers by name only the members that the add-in calls; any other member
// throws NotImplementedException.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace DevEnv
{
	public class Auto : RealProxy, IRemotingTypeInfo
	{
		/// <summary>Property values, read by get_X and written by set_X.</summary>
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		/// <summary>Methods, and properties whose value is worked out at each read; ref arguments are written back from the array.</summary>
		public readonly Dictionary<string, Func<object[], object>> Calls = new Dictionary<string, Func<object[], object>>();
		/// <summary>Event handlers added through add_X.</summary>
		public readonly Dictionary<string, Delegate> Handlers = new Dictionary<string, Delegate>();
		readonly Type[] casts;

		public Auto(Type type, params Type[] casts) : base(type)
		{
			this.casts = casts;
		}

		public object Proxy { get { return GetTransparentProxy(); } }

		public void Fire(string szEvent, params object[] args)
		{
			Delegate d;
			if (Handlers.TryGetValue(szEvent, out d) && d != null) d.DynamicInvoke(args);
		}

		public string TypeName { get { return GetProxiedType().FullName; } set { } }

		public bool CanCastTo(Type fromType, object o)
		{
			if (fromType.IsAssignableFrom(GetProxiedType())) return true;
			foreach (Type t in casts)
				if (fromType.IsAssignableFrom(t)) return true;
			return false;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			try
			{
				return new ReturnMessage(Answer(call, args), args, args.Length, call.LogicalCallContext, call);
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

		object Answer(IMethodCallMessage call, object[] args)
		{
			string szName = call.MethodName;
			if (call.MethodBase.DeclaringType == typeof(object))
			{
				object self = GetTransparentProxy();
				if (szName == "GetHashCode") return RuntimeHelpers.GetHashCode(self);
				if (szName == "Equals") return ReferenceEquals(self, args[0]);
				if (szName == "ToString") return GetProxiedType().Name;
			}
			Func<object[], object> f;
			if (Calls.TryGetValue(szName, out f)) return Convert(call, f(args));
			if (szName.StartsWith("get_") && Values.ContainsKey(szName.Substring(4))) return Convert(call, Values[szName.Substring(4)]);
			if (szName.StartsWith("set_")) { Values[szName.Substring(4)] = args[args.Length - 1]; return null; }
			if (szName.StartsWith("add_") || szName.StartsWith("remove_"))
			{
				string szEvent = szName.Substring(szName.IndexOf('_') + 1);
				Delegate d;
				Handlers.TryGetValue(szEvent, out d);
				Handlers[szEvent] = szName.StartsWith("add_") ? Delegate.Combine(d, (Delegate)args[0]) : Delegate.Remove(d, (Delegate)args[0]);
				return null;
			}
			throw new NotImplementedException(GetProxiedType().Name + "." + szName);
		}

		static object Convert(IMethodCallMessage call, object ret)
		{
			Type t = ((MethodInfo)call.MethodBase).ReturnType;
			if (ret != null && t.IsEnum && !t.IsInstanceOfType(ret)) return Enum.ToObject(t, ret);
			return ret;
		}
	}
}
