namespace Brisalia.Commons.VBUS.Api
{
    using System;

    /// <summary>
    /// Interfaces annotated with this attribute are automatically converted to publishable interfaces.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class VBusPublishInterfaceAttribute : Attribute 
    {
        /// <summary>
        /// Determines whether this interface can have its channel name appended by a suffix. 
        /// Default is false.
        /// </summary>
        public bool IsPrefixable { get; set; }
        /// <summary>
        /// Attribute for generating an VBus Publish Interface.
        /// </summary>
        public VBusPublishInterfaceAttribute()
        {
        }

    }
}
