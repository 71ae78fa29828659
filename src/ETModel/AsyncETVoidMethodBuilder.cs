/*
 * Acts as the async method builder for fire-and-forget ETVoid methods. No task or completion
 * source is tracked: Task is always the default ETVoid, and SetResult does nothing. Await calls
 * build a single reusable continuation on first suspension, just as the task builders do.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ETModel
{
	public struct AsyncETVoidMethodBuilder
	{
		/// <summary>
		/// Created on the first suspension and reused for later awaits.
		/// </summary>
		private Action moveNext;
		[DebuggerHidden]
		public static AsyncETVoidMethodBuilder Create()
		{
			return new AsyncETVoidMethodBuilder();
		}

		public ETVoid Task => default(ETVoid);

		[DebuggerHidden]
		public void SetException(Exception exception)
		{
			// There is no awaiter to pass the exception to, so it is only logged, and cancellation
			// is treated the same as any other error.
			Log.Error(exception);
		}

		[DebuggerHidden]
		public void SetResult()
		{
		}

		[DebuggerHidden]
		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			// The state machine is stored in a runner whose Run method becomes the shared
			// continuation.
			if (this.moveNext == null)
			{
				MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
				this.moveNext = new Action(moveNextRunner.Run);
				moveNextRunner.StateMachine = stateMachine;
			}
			awaiter.OnCompleted(this.moveNext);
		}

		[DebuggerHidden]
		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			if (this.moveNext == null)
			{
				MoveNextRunner<TStateMachine> moveNextRunner = new MoveNextRunner<TStateMachine>();
				this.moveNext = new Action(moveNextRunner.Run);
				moveNextRunner.StateMachine = stateMachine;
			}
			awaiter.UnsafeOnCompleted(this.moveNext);
		}

		[DebuggerHidden]
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
		{
			stateMachine.MoveNext();
		}

		[DebuggerHidden]
		public void SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}
	}
}
