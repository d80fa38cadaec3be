namespace Brisalia.Commons.VBUS.Api
{
    using System;

    /// <summary>
    /// This attribute forces VBus to ignore a field or interface
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Field | AttributeTargets.Property)]
    public class VBusIgnoreAttribute : Attribute
    {
        private readonly string _version;
       
        /// <param name="version">A string indicating the applicable version range (e.g. "&gt;3.0.0", "&lt;8")</param>
        public VBusIgnoreAttribute(string version)
        {
            // The range is kept as given and not parsed here.
            _version = version;
        }
    }
}
