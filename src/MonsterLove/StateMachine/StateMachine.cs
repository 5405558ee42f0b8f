using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    /// <summary>
    /// A state machine over an enum. The owner's methods named State_Enter, State_Exit,
    /// State_Finally and State_Field (one per StateEvent field of the driver) are bound by name,
    /// private ones and those of base classes included. A change runs the old state's Exit and
    /// Finally, sets State, fires Changed, then runs the new state's Enter. Changing to the current
    /// state leaves it and enters it again.
    /// </summary>
    public abstract class StateMachine<TState> where TState : struct, IConvertible
    {
        public event Action<TState> Changed;

        protected TState state;

        /// <summary>
        /// The current state; default(TState) before the first change.
        /// </summary>
        public TState State
        {
            get { return state; }
        }

        public abstract void ChangeState(TState newState);

        protected void RaiseChanged(TState newState)
        {
            var handler = Changed;
            if (handler != null) handler(newState);
        }

        /// <summary>
        /// A machine ticked every frame by a runner on the component's GameObject: the current
        /// state's State_Update and State_LateUpdate run once its Enter has finished. No state is
        /// entered yet.
        /// </summary>
        public static StateMachine<TState, StateDriverUnity> Initialize(MonoBehaviour component)
        {
            return StateMachine<TState, StateDriverUnity>.Initialize(component);
        }

        /// <summary>
        /// As Initialize(component), and enters startState at once.
        /// </summary>
        public static StateMachine<TState, StateDriverUnity> Initialize(MonoBehaviour component, TState startState)
        {
            return StateMachine<TState, StateDriverUnity>.Initialize(component, startState);
        }
    }

    /// <summary>
    /// A state machine whose driver's StateEvent fields are created with the machine and routed to
    /// the current state's State_Field methods. Built with new, it is not ticked: the owner raises
    /// the driver's events itself. An owner that is not a MonoBehaviour can't run coroutines, so an
    /// IEnumerator Enter is then stepped through at once.
    /// </summary>
    public class StateMachine<TState, TDriver> : StateMachine<TState>, IStateMachineTicker
        where TState : struct, IConvertible
        where TDriver : class, new()
    {
        readonly object owner;
        readonly MonoBehaviour component;
        readonly TDriver driver;

        readonly List<DriverEvent> driverEvents = new List<DriverEvent>();
        readonly Dictionary<TState, StateMapping> mappings = new Dictionary<TState, StateMapping>();

        // Events the runner raises each frame, when the driver has them.
        StateEvent updateEvent;
        StateEvent lateUpdateEvent;
        StateEvent fixedUpdateEvent;

        StateMapping current;
        bool hasState;
        bool exiting;
        int transitionId;

        bool enterRunning;
        Coroutine enterCoroutine;

        public StateMachine(object owner)
        {
            if (owner == null) throw new ArgumentNullException("owner");
            this.owner = owner;
            component = owner as MonoBehaviour;

            driver = new TDriver();
            CreateDriverEvents();
        }

        public TDriver Driver
        {
            get { return driver; }
        }

        public static new StateMachine<TState, TDriver> Initialize(MonoBehaviour component)
        {
            var fsm = new StateMachine<TState, TDriver>(component);
            StateMachineRunner.Attach(component, fsm);
            return fsm;
        }

        public static new StateMachine<TState, TDriver> Initialize(MonoBehaviour component, TState startState)
        {
            var fsm = Initialize(component);
            fsm.ChangeState(startState);
            return fsm;
        }

        /// <summary>
        /// Driver events pass only once a state is entered and while no Enter coroutine is still
        /// running.
        /// </summary>
        bool IsInvokeAllowed()
        {
            return hasState && !enterRunning;
        }

        public override void ChangeState(TState newState)
        {
            int id = ++transitionId;
            StateMapping next = GetMapping(newState);

            if (hasState && !exiting)
            {
                StopEnterRoutine();
                exiting = true;
                try
                {
                    if (current.exit != null) current.exit();
                    if (id == transitionId && current.finallyAction != null) current.finallyAction();
                }
                finally
                {
                    exiting = false;
                }
                // Exit or Finally changed state itself; that change stands.
                if (id != transitionId) return;
            }
            else if (hasState)
            {
                // Called from the old state's Exit or Finally: that state is already being left.
                StopEnterRoutine();
            }

            if (current != null) SetListeners(current, false);
            SetListeners(next, true);

            current = next;
            state = newState;
            hasState = true;

            RaiseChanged(newState);
            // A Changed handler moved on to another state.
            if (id != transitionId) return;

            if (next.enterRoutine != null)
            {
                IEnumerator routine = next.enterRoutine();
                if (routine == null) return;

                if (component != null)
                {
                    enterRunning = true;
                    Coroutine co = component.StartCoroutine(RunEnter(routine, id));
                    // The first step may already have finished or left the state. No coroutine
                    // means the object is inactive and the Enter does not run at all.
                    if (id == transitionId && enterRunning)
                    {
                        if (co != null) enterCoroutine = co;
                        else enterRunning = false;
                    }
                }
                else
                {
                    while (id == transitionId && routine.MoveNext()) { }
                }
            }
            else if (next.enter != null)
            {
                next.enter();
            }
        }

        IEnumerator RunEnter(IEnumerator routine, int id)
        {
            while (true)
            {
                if (id != transitionId) yield break;
                bool more = routine.MoveNext();
                // Left during this step: the rest of this Enter is dropped.
                if (id != transitionId) yield break;
                if (!more) break;
                yield return routine.Current;
            }
            enterRunning = false;
            enterCoroutine = null;
        }

        void StopEnterRoutine()
        {
            if (enterCoroutine != null && component != null)
            {
                component.StopCoroutine(enterCoroutine);
            }
            enterCoroutine = null;
            enterRunning = false;
        }

        #region Runner
        bool IStateMachineTicker.CanTick
        {
            get { return component != null && component.enabled; }
        }

        void IStateMachineTicker.TickFixedUpdate()
        {
            if (fixedUpdateEvent != null) fixedUpdateEvent.Invoke();
        }

        void IStateMachineTicker.TickUpdate()
        {
            if (updateEvent != null) updateEvent.Invoke();
        }

        void IStateMachineTicker.TickLateUpdate()
        {
            if (lateUpdateEvent != null) lateUpdateEvent.Invoke();
        }
        #endregion

        #region Binding
        class DriverEvent
        {
            public string name;
            public object evt;
            public Type delegateType;
            public Type[] parameters;
            public MethodInfo addListener;
            public MethodInfo removeListener;
        }

        class StateMapping
        {
            public Action enter;
            public Func<IEnumerator> enterRoutine;
            public Action exit;
            public Action finallyAction;
            public Delegate[] handlers;
        }

        void CreateDriverEvents()
        {
            Func<bool> allowed = IsInvokeAllowed;
            var fields = typeof(TDriver).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo field = fields[i];
                Type fieldType = field.FieldType;
                Type delegateType;
                Type[] parameters;

                if (fieldType == typeof(StateEvent))
                {
                    delegateType = typeof(Action);
                    parameters = Type.EmptyTypes;
                }
                else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(StateEvent<>))
                {
                    parameters = fieldType.GetGenericArguments();
                    delegateType = typeof(Action<>).MakeGenericType(parameters);
                }
                else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(StateEvent<,>))
                {
                    parameters = fieldType.GetGenericArguments();
                    delegateType = typeof(Action<,>).MakeGenericType(parameters);
                }
                else
                {
                    continue;
                }

                object evt = Activator.CreateInstance(fieldType, new object[] { allowed });
                field.SetValue(driver, evt);

                driverEvents.Add(new DriverEvent
                {
                    name = field.Name,
                    evt = evt,
                    delegateType = delegateType,
                    parameters = parameters,
                    addListener = fieldType.GetMethod("AddListener"),
                    removeListener = fieldType.GetMethod("RemoveListener"),
                });

                if (fieldType == typeof(StateEvent))
                {
                    switch (field.Name)
                    {
                        case "Update": updateEvent = (StateEvent)evt; break;
                        case "LateUpdate": lateUpdateEvent = (StateEvent)evt; break;
                        case "FixedUpdate": fixedUpdateEvent = (StateEvent)evt; break;
                    }
                }
            }
        }

        void SetListeners(StateMapping mapping, bool add)
        {
            for (int i = 0; i < driverEvents.Count; i++)
            {
                Delegate handler = mapping.handlers[i];
                if (handler == null) continue;
                var de = driverEvents[i];
                (add ? de.addListener : de.removeListener).Invoke(de.evt, new object[] { handler });
            }
        }

        StateMapping GetMapping(TState s)
        {
            StateMapping mapping;
            if (mappings.TryGetValue(s, out mapping)) return mapping;

            mapping = new StateMapping();
            string prefix = s.ToString() + "_";
            Type ownerType = owner.GetType();

            MethodInfo enter = OwnerMethods.Find(ownerType, prefix + "Enter", Type.EmptyTypes);
            if (enter != null)
            {
                if (enter.ReturnType == typeof(IEnumerator))
                    mapping.enterRoutine = (Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), owner, enter);
                else
                    mapping.enter = (Action)Bind(typeof(Action), enter);
            }

            MethodInfo exit = OwnerMethods.Find(ownerType, prefix + "Exit", Type.EmptyTypes);
            if (exit != null) mapping.exit = (Action)Bind(typeof(Action), exit);

            MethodInfo fin = OwnerMethods.Find(ownerType, prefix + "Finally", Type.EmptyTypes);
            if (fin != null) mapping.finallyAction = (Action)Bind(typeof(Action), fin);

            mapping.handlers = new Delegate[driverEvents.Count];
            for (int i = 0; i < driverEvents.Count; i++)
            {
                var de = driverEvents[i];
                MethodInfo m = OwnerMethods.Find(ownerType, prefix + de.name, de.parameters);
                if (m != null) mapping.handlers[i] = Bind(de.delegateType, m);
            }

            mappings[s] = mapping;
            return mapping;
        }

        /// <summary>
        /// Binds a void method; one with a return value is called and its result dropped.
        /// </summary>
        Delegate Bind(Type delegateType, MethodInfo method)
        {
            if (method.ReturnType == typeof(void))
                return Delegate.CreateDelegate(delegateType, owner, method);

            if (method.ReturnType == typeof(IEnumerator) && component != null)
            {
                // A coroutine handler other than Enter is started and left to run.
                if (delegateType == typeof(Action))
                    return (Action)(() => component.StartCoroutine((IEnumerator)method.Invoke(owner, null)));
            }

            Debug.LogWarning(owner.GetType().Name + "." + method.Name + " must return void to be a state method");
            return null;
        }
        #endregion
    }

    /// <summary>
    /// A state machine over a plain object as well as a component; the same as
    /// StateMachine&lt;TState, TDriver&gt;.
    /// </summary>
    public class FSM<TState, TDriver> : StateMachine<TState, TDriver>
        where TState : struct, IConvertible
        where TDriver : class, new()
    {
        public FSM(object owner) : base(owner) { }
    }

    /// <summary>
    /// Finds the owner's methods by name, walking its type and every base type, private methods
    /// included. The most derived one wins.
    /// </summary>
    static class OwnerMethods
    {
        static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> cache =
            new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

        public static MethodInfo Find(Type type, string name, Type[] parameters)
        {
            Dictionary<string, List<MethodInfo>> byName;
            lock (cache)
            {
                if (!cache.TryGetValue(type, out byName))
                {
                    byName = Collect(type);
                    cache[type] = byName;
                }
            }

            List<MethodInfo> candidates;
            if (!byName.TryGetValue(name, out candidates)) return null;

            for (int i = 0; i < candidates.Count; i++)
            {
                var ps = candidates[i].GetParameters();
                if (ps.Length != parameters.Length) continue;
                bool match = true;
                for (int p = 0; p < ps.Length; p++)
                {
                    if (ps[p].ParameterType != parameters[p]) { match = false; break; }
                }
                if (match) return candidates[i];
            }

            Debug.LogWarning(type.Name + "." + name + " does not take the parameters its state event passes, so it is not bound");
            return null;
        }

        static Dictionary<string, List<MethodInfo>> Collect(Type type)
        {
            var byName = new Dictionary<string, List<MethodInfo>>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.IsGenericMethodDefinition || m.IsAbstract) continue;
                    List<MethodInfo> list;
                    if (!byName.TryGetValue(m.Name, out list))
                    {
                        list = new List<MethodInfo>();
                        byName[m.Name] = list;
                    }
                    list.Add(m);
                }
            }
            return byName;
        }
    }
}
