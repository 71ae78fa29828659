/*
 * Invokes a public static method through reflection. It reuses one argument array like
 * ILStaticMethod, sized here from the method's own parameter list, and lets exceptions propagate
 * instead of logging them.
 */
using System.Reflection;

namespace ETModel
{
	public class MonoStaticMethod : IStaticMethod
	{
        private readonly MethodInfo methodInfo;
        private readonly object[] param;

        public MonoStaticMethod(System.Type type, string methodName)
        {
            // GetMethod by name alone finds only public methods and throws AmbiguousMatchException
            // on overloads; a missing method leaves methodInfo null, which fails on the next line.
            this.methodInfo = type.GetMethod(methodName);
            this.param = new object[this.methodInfo.GetParameters().Length];
        }

        public override void Run()
        {
            this.methodInfo.Invoke(null, this.param);
        }

        public override void Run(object a)
		{
            this.param[0] = a;

            this.methodInfo.Invoke(null, this.param);
        }

		public override void Run(object a, object b)
        {
            this.param[0] = a;
            this.param[1] = b;

            this.methodInfo.Invoke(null, this.param);
        }

		public override void Run(object a, object b, object c)
        {
            this.param[0] = a;
            this.param[1] = b;
            this.param[2] = c;

            this.methodInfo.Invoke(null, this.param);
        }
	}
}
