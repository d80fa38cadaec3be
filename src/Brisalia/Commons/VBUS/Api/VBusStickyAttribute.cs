namespace Brisalia.Commons.VBUS.Api
{
    using System;

    /// <summary>
    /// This attribute sets the HoldMessagesForLateSubscriber flag
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method)]
    public class VBusStickyAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments; applying the attribute is all it conveys.
        /// </summary>
        public VBusStickyAttribute()
        {
        }
    }
}
