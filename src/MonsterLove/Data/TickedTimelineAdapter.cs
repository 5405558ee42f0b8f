/*
 * Turns a boolean trigger into a timed run of a fixed tick length, exposing a boolean flag and a
 * progress fraction as ticked properties. A small state machine drives it: Reset clears both
 * values and passes straight on to Idle, Idle waits for a true value, and Active counts ticks from
 * the start. Afterlife follows once the length has elapsed and keeps updating progress with the
 * flag off. The public SetValue, Update, Reset and SoftReset only invoke the FSM driver's events.
 * The private handlers are named after a state and one of those events. currentTick is stored
 * before each state change because Enter handlers take no tick and read it back.
 */
using MonsterLove.Data;
using MonsterLove.StateMachine;

namespace MonsterLove.Data
{
    public class TickedTimelineAdapter
    {
        public TickedProperty<bool> valBool = new TickedProperty<bool>(false);
        public TickedProperty<float> valPerc = new TickedProperty<float>(0);

        /// <summary>
        /// Run length in ticks; also the divisor for progress.
        /// </summary>
        private int length;
        public int tickLength => length;
        /// <summary>
        /// Tick at which the current run began; progress is measured from here.
        /// </summary>
        private int startTick;
        private Tick currentTick;
        private FSM<States, Driver> _fsm;
        private StateDispatcher<States> aotStub;
        private StateDispatcher<States, bool, Tick> aotStub1;
        private StateDispatcher<States, Tick> aotStub2;

        public TickedTimelineAdapter(int length)
        {
            this.length = length;
            _fsm = new FSM<States, Driver>(this);

            valBool    = new TickedProperty<bool>(false);
            valPerc    = new TickedProperty<float>(0);
            // Reset_Enter moves on to Idle at once, so the adapter starts out idle with cleared
            // values.
            _fsm.ChangeState(States.Reset);
        }


        void Reset_Enter()
        {
            valBool.Reset(false);
            valPerc.Reset(0);
            _fsm.ChangeState(States.Idle);
        }
        void Idle_OnValueChanged(bool value, Tick tick)
        {
            if (value)
            {
                // Stored first because Active_Enter has no tick parameter and reads currentTick.
                currentTick = tick;
                _fsm.ChangeState(States.Active);
            }
        }
        void Idle_OnUpdate(Tick tick)
        {
            currentTick = tick;

            valBool.Update(tick);
            valPerc.Update(tick);
        }
        void Idle_OnReset()
        {
            _fsm.ChangeState(States.Reset);
        }
        
        void Active_Enter()
        {
            Tick tick = currentTick;
            startTick = tick.tickTime;
            valBool.SetValue(true, tick);
            valPerc.SetValue(0, tick);
        }
        void Active_OnUpdate(Tick tick)
        {
            currentTick = tick;
            // Example: start 100, length 50, tick 125 gives 0.5; at tick 150 progress is 1 and the
            // run moves to Afterlife.
            float perc = GetPerc(tick, startTick, length);
            valPerc.SetValue(perc, tick);
            valBool.Update(tick);
            valPerc.Update(tick);

            // The check comes after the values are set and updated, so the final tick's progress
            // is published before the state changes.
            if ((tick.tickTime - startTick) >= length)
            {
                _fsm.ChangeState(States.Afterlife);
                return;
            }
        }
        void Active_OnValueChanged(bool value, Tick tick)
        {
            currentTick = tick;
            // A true value during a run restarts it from this tick, so progress goes back to 0; a
            // false value is ignored.
            if (value)
            {
                startTick = (tick.tickTime);
                float perc = GetPerc(tick, startTick, length);
                valPerc.SetValue(perc, tick);
                valBool.SetValue(true, tick);
            }
        }
        /// <summary>
        /// Clears both values at this tick without a full Reset, then waits in Idle again.
        /// </summary>
        void Active_OnSoftReset(Tick tick)
        {
            valPerc.SetValue(0, tick);
            valBool.SetValue(false, tick);
            _fsm.ChangeState(States.Idle);
        }
        void Active_OnReset()
        {
            _fsm.ChangeState(States.Reset);
        }

        void Afterlife_Enter()
        {
            Tick tick = currentTick;
            valBool.SetValue(false, tick);
        }
        void Afterlife_OnUpdate(Tick tick)
        {
            currentTick = tick;
            // Progress keeps rising past 1 here; for example, start 100, length 50, tick 175 gives
            // 1.5.
            float perc = GetPerc(tick, startTick, length);
            valPerc.SetValue(perc, tick);
            valBool.Update(tick);
            valPerc.Update(tick);
        }
        void Afterlife_OnSoftReset(Tick tick)
        {
            valPerc.SetValue(0, tick);
            valBool.SetValue(false, tick);
            _fsm.ChangeState(States.Idle);
        }
        void Afterlife_OnValueChanged(bool value, Tick tick)
        {
            if (value)
            {
                currentTick = tick;
                _fsm.ChangeState(States.Active);
            }
        }
        void Afterlife_OnReset()
        {
            _fsm.ChangeState(States.Reset);
        }
        
        public void SetValue(bool value, Tick tick)
        {
            _fsm.Driver.OnValueChanged.Invoke(value, tick);
        }
        public void Update(Tick tick)
        {
            _fsm.Driver.OnUpdate.Invoke(tick);
        }
        public void Reset()
        {
            _fsm.Driver.OnReset.Invoke();
        }
        public void SoftReset(Tick tick)
        {
            _fsm.Driver.OnSoftReset.Invoke(tick);
        }
        
        /// <summary>
        /// Elapsed ticks divided by length in float, so partial progress is not cut to 0 by integer
        /// division.
        /// </summary>
        static float GetPerc(Tick tick, int startTick, int length) =>
            (tick.tickTime - startTick) / (float)length;
        
        enum States
        {
            Reset,
            Idle,
            Active,
            Afterlife
        }
        class Driver
        {
            public StateEvent<bool, Tick> OnValueChanged;
            public StateEvent<Tick> OnSoftReset;
            public StateEvent<Tick> OnUpdate;
            public StateEvent OnReset;
        }
    }
}
