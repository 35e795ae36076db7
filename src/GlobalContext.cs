/*
 * Holds one persistent GlobalContext object and a static SignalManager through which the shown
 * classes bind and invoke signals. Objects may bind before signals are registered: BindSignals
 * then queues them, and RegisterSignals creates the SignalManager as a child of the instance,
 * registers the context's signal types and binds the queued objects. Invoke throws until
 * RegisterSignals has run, so callers depend on that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleSignals;

public class GlobalContext : MonoBehaviour {
    private static GlobalContext theInstance;
    public static SignalManager SignalManager { get; private set; }

    private void Awake() {
        // A later copy removes itself, leaving the first one, kept across scene loads, as the only
        // instance.
        if (theInstance != null) {
            Destroy(gameObject);
            DestroyImmediate(this);
        }
        else {
            DontDestroyOnLoad(gameObject);
            theInstance = this;
        }
    }

    public static bool IsSignalsRegistered {
        get { return SignalManager != null; }
    }

    public static void RegisterSignals(SignalContext signalContext) {

        // Needs Awake to have set theInstance, since CreateChildGameObject parents the new object
        // to it; each call creates and assigns a new SignalManager.
        SignalManager = CreateChildGameObject<SignalManager>();
        SignalManager.RegisterSignalTypes(signalContext);

        if (instanceList != null) {
            if (instanceList.Count > 0) {
                foreach (object o in instanceList) {
                    SignalManager.BindSignals(SignalManager, o);
                }
                instanceList.Clear();
            }
        }
    }

    protected static T CreateChildGameObject<T>() where T : MonoBehaviour {
        var t = typeof(T);
        Debug.Log("Create " + t.Name);
        GameObject g = new UnityEngine.GameObject { transform = { parent = theInstance.transform }, name = t.Name };
        return g.AddComponent<T>();
    }

    // list of objects which need to have signal binding, object was created before signals were registered
    private static List<object> instanceList;
    public static void BindSignals(object o) {
        if (SignalManager == null) {
            if (instanceList == null)
                instanceList = new List<object>();
            instanceList.Add(o);
        }
        else {
            SignalManager.BindSignals(SignalManager, o);
        }
    }

    public static void UnbindSignals(object o) {
        if (SignalManager == null) {
            if (instanceList != null)
                instanceList.Remove(o);
        }
        else {
            SignalManager.UnbindSignals(SignalManager, o);
        }
    }

    public static void Invoke<T>(params object[] list) where T : Signal {
        if (SignalManager != null)
            SignalManager.Invoke<T>(list);
        else
            throw new ApplicationException("Attempted to invoke a signal with no SignalManager initialized");
    }
}
