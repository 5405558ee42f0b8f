/*
 * Turns an integer count into a smoothed float property: after a change, valPerc eases from
 * value+1 down to value over length ticks. The public SetValue, Update and Reset compute this
 * directly with GetSmoothed, keyed on the tick of the last change. The methods named State_Event
 * hold a parallel Reset, Idle and Active flow for the FSM. Update has to be called each tick so
 * that valPerc's real value catches up with its queued values.
 */
using UnityEngine;
using MonsterLove.StateMachine;

namespace MonsterLove.Data
{
	public class TickedCountAdapter
	{
		public TickedProperty<float> valPerc = new TickedProperty<float>(0);

		private int val;
		private int startVal;
		private int length;
		private int startTick;

		private FSM<States, Driver> _fsm;
		private Tick _currentTick;

		private StateDispatcher<States, int, Tick> aotStub;
		private StateDispatcher<States, Tick> aotStub1;
		private StateDispatcher<States, int> aotStub2;
		private StateDispatcher<States, int, Tick> aot1;
		private StateDispatcher<States, Tick> aot2;
		private StateDispatcher<States, int> aot3;

		enum States
		{
			Reset,
			Idle,
			Active
		}

		Tick changedTick;

		public TickedCountAdapter( int startValue, int length )
		{
			this.length = length;
			_fsm = new FSM<States, Driver>(this);
			val = startValue;
			startVal = startValue;
			// This replaces the field initializer's property, so valPerc starts at the initial
			// count rather than 0.
			valPerc = new TickedProperty<float>(startValue);
			_fsm.ChangeState( States.Reset );
		}

		#region Reset
		/// <summary>
		/// Entering Reset puts both valPerc and val back to startVal and then moves straight on to
		/// Idle.
		/// </summary>
		void Reset_Enter()
		{
			valPerc.Reset( startVal );
			val = startVal;
			_fsm.ChangeState( States.Idle );
		}
		#endregion

		#region Idle
		void Idle_OnValueChanged(int value, Tick tick)
		{
			// Only a different value starts an ease; repeating the current count is ignored.
			if(val != value) {
				val = value;
				_currentTick = tick;
				_fsm.ChangeState( States.Active );
			}
		}

		void Idle_OnUpdate( Tick tick )
		{
			_currentTick = tick;
			valPerc.Update(tick);
		}

		void Idle_OnReset( int val)
		{
			startVal = val;
			_fsm.ChangeState( States.Reset );
		}
		#endregion

		#region Active
		void Active_Enter()
		{
			var tick = _currentTick;
			startTick = tick.tickTime;
			// The run starts one above val, so the displayed count eases down onto it.
			valPerc.SetValue( val + 1, tick );
		}

		void Active_OnUpdate( Tick tick )
		{
			_currentTick = tick;
			// Once length ticks have passed, the ease ends and Idle takes over.
			if( tick.tickTime - startTick >= length )
			{
				_fsm.ChangeState( States.Idle );
				return;
			}
			var amt = GetPerc( tick, startTick, length );
			valPerc.SetValue( val + amt, tick );
			valPerc.Update(tick);
		}

		void Active_OnValueChanged(int value, Tick tick)
		{
			_currentTick = tick;
			if(value != val) {
				val = value;
			}
			// A change while active restarts the ease from this tick.
			startTick = tick.tickTime;
			var p = GetPerc(tick, startTick, length);
			valPerc.SetValue( val + p, tick );
		}
		
		void Active_OnReset( int val )
		{
			startVal = val;
			_fsm.ChangeState( States.Reset );
		}

		void Active_Exit()
		{
			var tick = _currentTick;
		}
		#endregion

		private class Driver
		{
			public StateEvent<int,Tick> OnValueChanged;
			public StateEvent<Tick> OnUpdate;
			public StateEvent<int> OnReset;
		}
		public void SetValue( int value, Tick tick )
		{
			changedTick = tick;
			val = value;
			// changedTick equals tick here, so itp is 0 and valPerc jumps to value+1, or to value
			// when that equals startVal.
			var perc = GetSmoothed( value, startVal, changedTick, tick, length );
			valPerc.SetValue( perc, tick );
		}

		public void Update( Tick tick )
		{
			// This recomputes from the stored change tick on every call, then flushes into
			// valPerc's real value the queued values whose tick has passed.
			var perc = GetSmoothed( val, startVal, changedTick, tick, length );
			valPerc.SetValue( perc, tick );
			valPerc.Update( tick );
		}

		public void Reset( int value )
		{
			startVal = value;
			val = value;
			changedTick = Metronome.CurrentTick;
			// val equals startVal, so GetSmoothed returns the value unchanged, and valPerc.Reset
			// drops its queue.
			var perc = GetSmoothed( val, startVal, changedTick, changedTick, length );
			valPerc.Reset( perc );
		}

		/// <summary>
		/// Goes from 1 at startTick to 0 at startTick+length; with length 10, 4 ticks in gives 0.6.
		/// </summary>
		private static float GetPerc( Tick tick, int startTick, int length )
		{
			var val = 1 - ((float)(tick.tickTime - startTick) / (float)length);
			return val;
		}

		public static float GetSmoothed( int value, int max, Tick changedTick, Tick currentTick, int length )
		{
			// With value 5, max 3, change at tick 100, now 104 and length 10: itp is 4, done is
			// true, t is 0.4 and the result is 5.6. From tick 110 on, the result is 5.
			int itp = (currentTick.tickTime - changedTick.tickTime);
			bool done = itp < length;
			var t = Mathf.Clamp01( (float)itp / (float)length );
			if(done)
			{
				if(value == max)
				{
					return value;
				}
				return value + 1 - t;
			}

			return value;
		}
	}
}
