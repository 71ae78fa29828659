// Stand-in for ILRuntime's LitJson hook.
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace LitJson
{
    public static class JsonMapper
    {
        /// <summary>
        /// ILRuntime redirects LitJson's generic calls so interpreted types serialize through the interpreter.
        /// Here hot-update types are ordinary types, so there is nothing to redirect.
        /// </summary>
        public static void RegisterILRuntimeCLRRedirection(AppDomain appdomain)
        {
        }
    }
}
