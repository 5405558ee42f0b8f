/*
 * Turns a boolean trigger into a pulse. A true value sets valBool true and valPerc to 1, then
 * valPerc falls linearly to 0 over length ticks, after which both return to false and 0. The
 * public SetValue, Update and Reset raise the FSM's Driver events, and the handlers here are named
 * State_Event. A true value while active restarts the fall, and false values are ignored in both
 * states.
 */
using UnityEngine;
using MonsterLove.StateMachine;

namespace MonsterLove.Data
{
	public class TickedPropBoolAdapter
	{
		private int length;
		private int startTick;

		private FSM<States, Driver> _fsm;
		private Tick _currentTick;

		private StateDispatcher<States> aotStub;
		private StateDispatcher<States, bool, Tick> aotStub1;
		private StateDispatcher<States, Tick> aotStub2;

		enum States
		{
			Reset,
			Idle,
			Active
		}
		public TickedProperty<bool> valBool = new TickedProperty<bool>(false);
		public TickedProperty<float> valPerc = new TickedProperty<float>(0);

		public TickedPropBoolAdapter( int length )
		{
			this.length = length;
			_fsm = new FSM<States, Driver>(this);
			valBool = new TickedProperty<bool>(false);
			valPerc = new TickedProperty<float>(0);
			_fsm.ChangeState( States.Reset );
		}

		#region Reset
		void Reset_Enter()
		{
			// Reset clears both properties' queues as well as their values, and then goes straight
			// to Idle.
			valBool.Reset( false );
			valPerc.Reset( 0 );	
			_fsm.ChangeState( States.Idle );
		}
		#endregion

		#region Idle
		void Idle_OnValueChanged(bool value, Tick tick)
		{
			if(value) {
				_currentTick = tick;
				_fsm.ChangeState( States.Active );
			}
		}

		/// <summary>
		/// While idle, the only work is flushing queued values into the real values.
		/// </summary>
		void Idle_OnUpdate( Tick tick )
		{
			_currentTick = tick;
			valBool.Update(tick);
			valPerc.Update(tick);
		}

		void Idle_OnReset()
		{
			_fsm.ChangeState( States.Reset );
		}
		#endregion

		#region Active
		void Active_Enter()
		{
			var tick = _currentTick;
			startTick = tick.tickTime;
			valBool.SetValue( true, tick );
			valPerc.SetValue( 1, tick );
		}

		void Active_OnUpdate( Tick tick )
		{
			_currentTick = tick;
			// When the pulse runs out, this returns before flushing, so the values queued on exit
			// reach the real side on the next Update.
			if( tick.tickTime - startTick >= length )
			{
				_fsm.ChangeState( States.Idle );
				return;
			}
			// With length 20 and 5 ticks in, p is 0.75.
			var p = GetPerc(tick, startTick, length);
			valPerc.SetValue( p, tick );
			valBool.Update(tick);
			valPerc.Update(tick);
		}

		void Active_OnValueChanged(bool value, Tick tick)
		{
			_currentTick = tick;
			if(value) {
				// Restarting from this tick puts valPerc back at 1.
				startTick = tick.tickTime;
				var p = GetPerc(tick, startTick, length);
				valPerc.SetValue( p, tick );
				valBool.SetValue( value, tick );
			}
		}

		void Active_OnReset()
		{
			_fsm.ChangeState( States.Reset );
		}

		void Active_Exit()
		{
			// Leaving Active, whether by timeout or reset, ends the pulse.
			var tick = _currentTick;
			valBool.SetValue( false, tick );
			valPerc.SetValue( 0, tick );
		}
		#endregion

		private class Driver
		{
			public StateEvent<bool,Tick> OnValueChanged;
			public StateEvent<Tick> OnUpdate;
			public StateEvent OnReset;
		}
		public void SetValue( bool value, Tick tick )
		{
			_fsm.Driver.OnValueChanged.Invoke(value, tick);
		}

		public void Update( Tick tick )
		{
			_fsm.Driver.OnUpdate.Invoke(tick);
		}

		public void Reset()
		{
			_fsm.Driver.OnReset.Invoke();
		}

		private static float GetPerc( Tick tick, int startTick, int length )
		{
			var val = 1 - ((float)(tick.tickTime - startTick) / (float)length);
			return val;
		}
	}
}
