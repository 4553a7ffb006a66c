/*
 * Creates an object by reflection. It tries each public constructor and fills every parameter from
 * the provider, and the first constructor whose parameters all resolve produces the instance. Each
 * failure is collected, and once all constructors have failed it throws them together as an
 * AggregateException, or returns null when the flag is false.
 */
using System;
using System.Collections.Generic;

namespace MileZo.TestingFramework
{
    internal static class ServiceProviderExtensions
    {
        public static object TryGetService(this IServiceProvider serviceProvider, Type type, bool throwExceptionIfReturnNull = true)
        {
            // Reflection doesn't guarantee the order of these constructors, so with several viable
            // ones the winner isn't fixed.
            var typeConstructorInfos = type.GetConstructors();
            var exceptions = new List<Exception>();
            foreach (var info in typeConstructorInfos)
            {
                try
                {
                    var constructorParameterInfos = info.GetParameters();
                    var constructorParameters = new List<object>();
                    foreach (var parameterInfo in constructorParameterInfos)
                    {
                        var service = serviceProvider.GetService(parameterInfo.ParameterType);
                        // Optional parameters get no default value. Any parameter the provider
                        // can't resolve makes the whole constructor fail.
                        if (service == null)
                        {
                            throw new Exception($"Can't resolve Type {parameterInfo.ParameterType} when Create {type.FullName} object");
                        }
                        constructorParameters.Add(service);
                    }

                    return Activator.CreateInstance(type, constructorParameters.ToArray());
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            // A type with no public constructors reaches this point with an empty exception list.
            if (throwExceptionIfReturnNull)
            {
                throw new AggregateException("Try Create Service " +
                                    type.FullName +
                                    " fail, More info refer to InnerException"
                                    , exceptions);
            }
            
            return null;

        }
        
        public static T TryGetService<T>(this IServiceProvider serviceProvider)
        {
            // Always uses the throwing mode, so this overload never returns null for a failed
            // build.
            return (T)serviceProvider.TryGetService(typeof(T));
        }
    }
}
