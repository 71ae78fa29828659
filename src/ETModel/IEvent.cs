/*
 * Defines event handlers called with zero to three untyped arguments. Each abstract base
 * implements only the Handle overload matching its arity, casting the objects to its type
 * parameters and forwarding them to Run. Every other overload throws NotImplementedException, so a
 * caller must pass exactly as many arguments as the handler expects.
 */
namespace ETModel
{
	public interface IEvent
	{
		void Handle();
		void Handle(object a);
		void Handle(object a, object b);
		void Handle(object a, object b, object c);
	}
	
	public abstract class AEvent : IEvent
	{
		public abstract void Run();

		public void Handle()
		{
			this.Run();
		}
		
		public void Handle(object a)
		{
			throw new System.NotImplementedException();
		}
		
		public void Handle(object a, object b)
		{
			throw new System.NotImplementedException();
		}

		public void Handle(object a, object b, object c)
		{
			throw new System.NotImplementedException();
		}
	}
	
	public abstract class AEvent<A> : IEvent
	{
		/// <summary>
		/// Subclasses implement this typed method; Handle(object) is the only entry point that
		/// reaches it.
		/// </summary>
		public abstract void Run(A a);
		
		public void Handle()
		{
			throw new System.NotImplementedException();
		}
		
		public void Handle(object a)
		{
			// A wrong argument type throws InvalidCastException here; null for a value-type A
			// throws NullReferenceException.
			this.Run((A)a);
		}
		
		public void Handle(object a, object b)
		{
			throw new System.NotImplementedException();
		}

		public void Handle(object a, object b, object c)
		{
			throw new System.NotImplementedException();
		}
	}
	
	public abstract class AEvent<A,B> : IEvent
	{
		public abstract void Run(A a, B b);
		
		public void Handle()
		{
			throw new System.NotImplementedException();
		}
		
		public void Handle(object a)
		{
			throw new System.NotImplementedException();
		}
		
		public void Handle(object a, object b)
		{
			this.Run((A)a, (B)b);
		}

		public void Handle(object a, object b, object c)
		{
			throw new System.NotImplementedException();
		}
	}

	public abstract class AEvent<A,B,C> : IEvent
	{
		public abstract void Run(A a, B b, C c);
		
		public void Handle()
		{
			throw new System.NotImplementedException();
		}
		
		public void Handle(object a)
		{
			throw new System.NotImplementedException();
		}
		
		public void Handle(object a, object b)
		{
			throw new System.NotImplementedException();
		}

		public void Handle(object a, object b, object c)
		{
			this.Run((A)a, (B)b, (C)c);
		}
	}
}
