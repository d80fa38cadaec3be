/*
 * Finds service names and action identifiers by reflection. A service name is the type name with a
 * leading interface-style "I" removed. An action identifier is the Id of the ActionAttribute on a
 * named method. The generic overloads only forward typeof(TService) to the Type-based versions.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Brisalia.Commons.Api
{
    public static class ApiReflector
    {
        public static string GetServiceName(Type type)
        {
            var ret = type.Name;
            if (ret.StartsWith("I"))
            {
                return ret.Substring(1);
            }
            return ret;
        }
        public static string GetServiceName<TService>()
        {
            return GetServiceName(typeof(TService));
        }
        public static ushort GetActionIndex(Type type, string methodName)
        {
            // DeclaredOnly means methods inherited from base types are not searched. Among
            // overloads with the same name, the first one that carries the attribute wins.
            var meth = type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(method=>method.Name == methodName && method.GetCustomAttribute<ActionAttribute>() != null);
            if (meth != default(MethodInfo))
            {
                return meth.GetCustomAttribute<ActionAttribute>().Id;
            }
            // This is thrown both when no method has that name and when none of the matching
            // methods carries the attribute.
            throw new ArgumentException($"unable to find ActionAttribute on {type.Name}.{methodName}");
        }
        public static ushort GetActionIndex<TService>(string methodName)
        {
            return GetActionIndex(typeof(TService), methodName);
        }
    }
}
