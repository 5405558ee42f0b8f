namespace MonsterLove.StateMachine
{
    /// <summary>
    /// Type placeholders: callers declare unused fields of these types ("aotStub") so that
    /// ahead-of-time compilers keep the generic code the machines need for these arguments.
    /// Nothing else is done with them.
    /// </summary>
    public class StateDispatcher<TState>
    {
    }

    public class StateDispatcher<TState, T1>
    {
    }

    public class StateDispatcher<TState, T1, T2>
    {
    }
}
