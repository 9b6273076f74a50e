// Stand-in for the Corgi Engine's MMStateMachine (MoreMountains.Tools), for running the game's scripts without Unity.
namespace MoreMountains.Tools
{
    /// <summary>Holds one state of an enum; it starts at the enum's first value.</summary>
    public class MMStateMachine<T> where T : struct
    {
        public T CurrentState { get; protected set; }

        public virtual void ChangeState(T newState)
        {
            CurrentState = newState;
        }
    }
}
