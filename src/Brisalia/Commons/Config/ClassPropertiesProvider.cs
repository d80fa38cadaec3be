/*
 * Exposes an object's public properties and fields as string properties, looked up by name through
 * reflection. An optional Prefix attribute on the class names a key prefix that is stripped before
 * lookup, and dots are dropped so that dotted keys match member names. Values come back through
 * ToString, and anything that is not a matched property or field yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Brisalia.Commons.Config
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PrefixAttribute : Attribute
    {
        public string Name { get; }

        public PrefixAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    ///     this might be refactored to extensions method!
    ///     example
    ///     var clientProviderMapping = new ClientProviderMapping();
    ///     var properties = new ClassPropertiesProvider<ClientProviderMapping>(clientProviderMapping);
    ///     properties.GetProperty("providerUsernameValue");
    /// </summary>
    public class ClassPropertiesProvider<Type> : IPropertiesProvider
    {
        private readonly Type _object;
        private readonly string _prefix;

        public ClassPropertiesProvider(Type o)
        {
            _object = o;
            var prefixAttribute = typeof(Type).GetCustomAttribute(typeof(PrefixAttribute));
            if (prefixAttribute != null)
            {
                _prefix = ((PrefixAttribute) prefixAttribute).Name;
            }
        }

        /// <summary>
        /// Example: with [Prefix("provider.")], key provider.username.value becomes username.value
        /// and then usernamevalue, which matches a member UsernameValue ignoring case. StartsWith
        /// here is case-sensitive, so a prefix written in different case is kept and becomes part
        /// of the member name looked up.
        /// </summary>
        public string GetProperty(string key)
        {
            if ((_prefix != null) && key.StartsWith(_prefix))
            {
                key = key.Substring(_prefix.Length);
            }
            var memberKey = key.Replace(".", "");
            var memberInfo = typeof(Type).GetMembers()
                .FirstOrDefault(m => m.Name.Equals(memberKey, StringComparison.InvariantCultureIgnoreCase));
            if (memberInfo != null)
            {
                if (memberInfo.MemberType == MemberTypes.Property)
                {
                    return ((PropertyInfo) memberInfo).GetValue(_object)?.ToString();
                }
                if (memberInfo.MemberType == MemberTypes.Field)
                {
                    return ((FieldInfo) memberInfo).GetValue(_object)?.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Lists every public member name, methods included, without the prefix, so not every key
        /// listed yields a value from GetProperty.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get { return typeof(Type).GetMembers().Select(m => m.Name); }
        }
    }
}
