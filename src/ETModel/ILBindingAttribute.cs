using System;

namespace ETModel
{
    /// <summary>
    /// 对应CLRBindingGenerated的类,只需加上此特性就会生成CLR绑定
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ILBindingAttribute : Attribute
    {
    }
}
