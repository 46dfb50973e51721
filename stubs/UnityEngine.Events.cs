// Stand-in for UnityEngine.Events: UnityAction, UnityEvent and UnityEvent<T> with persistent (scene-wired)
// and runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    /// <summary>
    /// Listeners of an event: the persistent ones (what a scene wires; the host adds them with
    /// AddPersistentListener) run first unless turned Off, then the runtime ones (AddListener).
    /// </summary>
    public abstract class UnityEventBase
    {
        private List<Delegate> persistent = new List<Delegate>();
        private List<UnityEventCallState> states = new List<UnityEventCallState>();
        private List<Delegate> runtime = new List<Delegate>();

        /// <summary>
        /// The copy Instantiate makes: the persistent listeners (on a copied object, re-targeted to its copy),
        /// no runtime ones.
        /// </summary>
        internal UnityEventBase CopyFor(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = new List<Delegate>();
            foreach (Delegate d in persistent)
            {
                object target = d.Target is UnityEngine.Object ? remap(d.Target) : d.Target;
                copy.persistent.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            copy.states = new List<UnityEventCallState>(states);
            copy.runtime = new List<Delegate>();
            return copy;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            states[index] = state;
        }

        protected void AddPersistent(Delegate d)
        {
            persistent.Add(d);
            states.Add(UnityEventCallState.RuntimeOnly);
        }

        protected void AddRuntime(Delegate d)
        {
            runtime.Add(d);
        }

        /// <summary>The listeners to run now, persistent ones first.</summary>
        protected List<Delegate> Calls()
        {
            List<Delegate> calls = new List<Delegate>();
            for (int i = 0; i < persistent.Count; i++)
            {
                if (states[i] != UnityEventCallState.Off)
                {
                    calls.Add(persistent[i]);
                }
            }
            calls.AddRange(runtime);
            return calls;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>Stand-in only: what the scene file would wire (the host calls it when building a scene).</summary>
        public void AddPersistentListener(UnityAction call)
        {
            AddPersistent(call);
        }

        public void AddListener(UnityAction call)
        {
            AddRuntime(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in Calls())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>Stand-in only: what the scene file would wire (the host calls it when building a scene).</summary>
        public void AddPersistentListener(UnityAction<T0> call)
        {
            AddPersistent(call);
        }

        public void AddListener(UnityAction<T0> call)
        {
            AddRuntime(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
