using System;

namespace ETModel
{
    /// <summary>
    /// 对应CSharpCallCLRGenerateAdaptors.cs里需要生成Adaptor的抽象类CrossBindingAdaptor
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ILAdapterAttribute : Attribute
    {
    }
}
