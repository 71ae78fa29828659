/*
 * Calls a static method of an interpreted type through the ILRuntime AppDomain, looked up once by
 * type name, method name and parameter count. Each Run overload fills the leading argument slots
 * and then invokes; failures are logged as warnings instead of being thrown.
 */
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;

namespace ETModel
{
    public class ILStaticMethod : IStaticMethod
    {
        private readonly AppDomain appDomain;
        private readonly IMethod method;
        private readonly object[] param;
        private readonly string methodFullName;

        public ILStaticMethod(AppDomain appDomain, string typeName, string methodName, int paramsCount)
        {
            this.appDomain = appDomain;
            this.method = this.appDomain.GetType(typeName).GetMethod(methodName, paramsCount);
            // The one argument array is reused by every call, so slots a Run overload does not set
            // keep the previous call's values; an overload with more arguments than paramsCount
            // throws IndexOutOfRangeException.
            this.param = new object[paramsCount];
            // When the method is not found, only the type name is kept for log messages.
            this.methodFullName = this.method != null ? typeName + "." + methodName : typeName;
        }

        private void Invoke(string delegateName)
        {
            try
            {
                this.appDomain.Invoke(this.method, null, this.param);
            }
            catch (System.Exception e)
            {
                ILRuntimeExceptionLogHelper.LogWarning(e, "AppDomain.Invoke(" + delegateName + ")", this.methodFullName);
            }
        }

        public override void Run()
        {
            Invoke("Run");
        }

        public override void Run(object a)
        {
            this.param[0] = a;
            Invoke("Run(object)");
        }

        public override void Run(object a, object b)
        {
            this.param[0] = a;
            this.param[1] = b;
            Invoke("Run(object,object)");
        }

        public override void Run(object a, object b, object c)
        {
            this.param[0] = a;
            this.param[1] = b;
            this.param[2] = c;
            Invoke("Run(object,object,object)");
        }
    }
}
