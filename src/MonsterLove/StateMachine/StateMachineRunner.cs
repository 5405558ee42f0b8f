using System.Collections.Generic;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    /// <summary>
    /// What the runner needs of a machine: the per-frame events of its driver.
    /// </summary>
    public interface IStateMachineTicker
    {
        /// <summary>
        /// False once the owning component is destroyed or disabled.
        /// </summary>
        bool CanTick { get; }
        void TickFixedUpdate();
        void TickUpdate();
        void TickLateUpdate();
    }

    /// <summary>
    /// Added to the GameObject of a component whose machine was made with Initialize. Each frame
    /// it raises the Update, LateUpdate and FixedUpdate events of those machines' drivers, which
    /// the current state's State_Update, State_LateUpdate and State_FixedUpdate methods hear.
    /// </summary>
    public class StateMachineRunner : MonoBehaviour
    {
        List<IStateMachineTicker> machines = new List<IStateMachineTicker>();

        public static void Attach(MonoBehaviour component, IStateMachineTicker machine)
        {
            var runner = component.GetComponent<StateMachineRunner>();
            if (runner == null) runner = component.gameObject.AddComponent<StateMachineRunner>();
            runner.machines.Add(machine);
        }

        void FixedUpdate()
        {
            for (int i = 0; i < machines.Count; i++)
            {
                if (machines[i].CanTick) machines[i].TickFixedUpdate();
            }
        }

        void Update()
        {
            for (int i = 0; i < machines.Count; i++)
            {
                if (machines[i].CanTick) machines[i].TickUpdate();
            }
        }

        void LateUpdate()
        {
            for (int i = 0; i < machines.Count; i++)
            {
                if (machines[i].CanTick) machines[i].TickLateUpdate();
            }
        }
    }
}
