namespace Brisalia.Commons.VBUS.Api
{
    using System;

    /// <summary>
    /// When annotated with this attribute, generates a proxy for this interface under &lt;Assembly&gt;.VBus.Proxy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class VBusRequestInterfaceAttribute : Attribute
    {
        /// <summary>
        /// Determines whether this interface can have its channel name appended by a suffix. 
        /// Default is false.
        /// </summary>
        public bool IsPrefixable { get; set; }

        /// <summary>
        /// Determines that only a single instance of this VBus module can run per cluster. Default is false. If set to true only one instance of this <see cref="VBusRequestInterfaceAttribute"/> can reply to queries.<br/>
        /// IMPORTANT: This interface can be queried for from multiple sources only if the responses are all identical (e.g. a configuration). The VBus does not guarantee this.
        /// </summary>
        public bool IsSingleInstancePerCluster { get; set; }

        /// <summary>
        /// Both flags stay false unless set as named arguments, for example
        /// [VBusRequestInterface(IsSingleInstancePerCluster = true)]. Applying it again to one
        /// interface is a compile error, since AllowMultiple keeps its default of false.
        /// </summary>
        public VBusRequestInterfaceAttribute()
        {
        }
    }
}
