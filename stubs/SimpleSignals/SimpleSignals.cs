// Stands in for the SimpleSignals library: signal types registered by a context, objects bound to a manager, and [ListenTo] methods called on Invoke.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SimpleSignals {
	public abstract class Signal { }

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ListenToAttribute : Attribute {
		public Type SignalType { get; private set; }
		public ListenToAttribute(Type signalType) { SignalType = signalType; }
	}

	public abstract class SignalContext {
		internal readonly List<Type> signalTypes = new List<Type>();

		public abstract void OnRegister();

		public void RegisterSignal(Type signalType) {
			signalTypes.Add(signalType);
		}
	}

	public class SignalManager : MonoBehaviour {
		readonly HashSet<Type> signalTypes = new HashSet<Type>();
		readonly List<object> bound = new List<object>();

		public void RegisterSignalTypes(SignalContext context) {
			context.OnRegister();
			signalTypes.UnionWith(context.signalTypes);
		}

		public static void BindSignals(SignalManager manager, object o) {
			manager.bound.Add(o);
		}

		public static void UnbindSignals(SignalManager manager, object o) {
			manager.bound.Remove(o);
		}

		// Calls, in binding order, each bound object's methods marked [ListenTo(typeof(T))].
		public void Invoke<T>(params object[] args) where T : Signal {
			if (!signalTypes.Contains(typeof(T)))
				throw new InvalidOperationException("Signal " + typeof(T).Name + " is not registered");
			foreach (object o in bound.ToArray()) {
				foreach (MethodInfo m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					foreach (ListenToAttribute a in m.GetCustomAttributes<ListenToAttribute>()) {
						if (a.SignalType == typeof(T))
							m.Invoke(o, m.GetParameters().Length == 0 ? null : args);
					}
				}
			}
		}
	}
}
