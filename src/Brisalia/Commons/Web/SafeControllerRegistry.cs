/*
 * Detects controllers that exist in a web assembly but were never listed in a registry.
 * RegisterControllers records the allowed types once, and PerformSafeControllerCheck then scans an
 * assembly and throws for the first concrete ApiController or Controller type that is not listed.
 * Registration must happen before the check, or every concrete controller fails. Api<T> and Web<T>
 * only return typeof(T), but their constraints make the compiler reject non-controller types in
 * the registration list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Mvc;

namespace Brisalia.Commons.Web
{
    public static class SafeControllerRegistry
    {
        /// <summary>
        /// This set also serves as the lock object for registration, checking and reset.
        /// </summary>
        private static readonly HashSet<Type> Controllers = new HashSet<Type>();
        private static Type RegistryClass;

        public static Type Api<T>()
            where T : ApiController
        {
            return typeof (T);
        }

        public static Type Web<T>()
            where T : Controller
        {
            return typeof (T);
        }

        public static void RegisterControllers(Type registryClass, params Type[] controllers)
        {
            lock (SafeControllerRegistry.Controllers)
            {
                // A second call throws even with identical arguments, and only
                // ResetInstanceForTesting allows registering again.
                if (RegistryClass != null)
                    throw new Exception("This method is meant to be called only once");
                RegistryClass = registryClass;

                foreach (var controller in controllers)
                    SafeControllerRegistry.Controllers.Add(controller);
            }
        }

        private static void EnsureControllerIsRegistered(Type type)
        {
            // Abstract base controllers are exempt because they are never instantiated as
            // controllers.
            if (type.IsAbstract)
                return;
            if (Controllers.Contains(type))
                return;
            throw new ControllerNotRegisteredException(type, RegistryClass);
        }

        public static void PerformSafeControllerCheck(Assembly webAppAssembly)
        {
            lock (SafeControllerRegistry.Controllers)
            {
                // Assembly.GetTypes throws ReflectionTypeLoadException when some types in the
                // assembly cannot be loaded.
                var list = webAppAssembly.GetTypes().Where(type => typeof (ApiController).IsAssignableFrom(type) || typeof(Controller).IsAssignableFrom(type)).ToList();
                // Abstract controller types also count toward this check, so an assembly with only
                // abstract controllers passes it.
                if (!list.Any())
                    throw new NoControllerIsPresentInAssembly("there are no controllers in the assembly: " + webAppAssembly.FullName, "webAppAssembly");
                foreach (var type in list)
                    EnsureControllerIsRegistered(type);
            }
        }

        /// <remarks>
        /// This method is used when performing integration tests to ensure previous values are not polluting the dictionary.
        /// </remarks>
        public static void ResetInstanceForTesting()
        {
            lock(Controllers){
                Controllers.Clear();
                RegistryClass = null;
            }
        }
    }


    public class ControllerNotRegisteredException : Exception
    {
        /// <summary>
        /// With no registry recorded, the ?. operators give null, and the registry parts of the
        /// message are empty.
        /// </summary>
        public ControllerNotRegisteredException(Type controller, Type registry)
            : base("Compile type controller accident deletion is enabled. The controller" + controller.FullName + " is not registered. Go to " + registry?.Assembly.CodeBase + " project folder and register it with the class " + registry?.Name + ".")
        {
        }
    }


    public class NoControllerIsPresentInAssembly : ArgumentException
    {
        public NoControllerIsPresentInAssembly(string message, string paramName) : base(message, paramName)
        {
        }
    }
}
