namespace LORNEREX
{
	/// <summary>
	/// ステートマシン
	/// Holds one IState per index and runs the current one. The index is -1 until the first
	/// setState, and update does nothing while no state is set.
	/// </summary>
	public class CStateManager<T> where T : class
	{
		private readonly T owner;
		private readonly IState<T>[] states;
		private int current = -1;

		public CStateManager( T owner, int stateCount )
		{
			this.owner = owner;
			states = new IState<T>[stateCount];
		}

		/// <summary>
		/// Registering the same index again replaces the state held there.
		/// </summary>
		public void add( int index, IState<T> state )
		{
			states[index] = state;
		}

		public int getState()
		{
			return current;
		}

		/// <summary>
		/// Ends the current state, switches the index and begins the new state. A begin may call
		/// setState again; that inner change ends this state and wins, because nothing is written
		/// here after begin returns.
		/// </summary>
		public void setState( int index )
		{
			IState<T> prev = GetStateObject( current );
			if( prev != null )
			{
				prev.end( owner );
			}
			current = index;
			IState<T> next = GetStateObject( index );
			if( next != null )
			{
				next.begin( owner );
			}
		}

		public void update()
		{
			IState<T> state = GetStateObject( current );
			if( state != null )
			{
				state.update( owner );
			}
		}

		private IState<T> GetStateObject( int index )
		{
			if( index < 0 || index >= states.Length )
			{
				return null;
			}
			return states[index];
		}
	}
}
