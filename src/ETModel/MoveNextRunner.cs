using System.Runtime.CompilerServices;

namespace ETModel
{
    /// <summary>
    /// Holds the state machine of a suspended async method; Run resumes it.
    /// </summary>
    public class MoveNextRunner<T> where T : IAsyncStateMachine
    {
        public T StateMachine;

        public void Run()
        {
            this.StateMachine.MoveNext();
        }
    }
}
