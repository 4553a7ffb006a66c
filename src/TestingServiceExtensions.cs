/*
 * Registers xUnit logging. It adds the output accessor only if none is registered yet, and removes
 * earlier logging providers in favour of XunitLoggerProvider. It binds that provider's options
 * from its logging configuration section, and it applies an optional configure callback.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Configuration;
using MileZo.TestingFramework.Logging;
using MileZo.TestingFramework.Logging.Accessors;

namespace MileZo.TestingFramework
{
    public static class TestingServiceExtensions
    {
        /// <summary>
        /// Add a <see cref="XunitTestLogger"/>.
        /// </summary>
        /// <param name="services">The service collection.</param>
        /// <returns><see cref="IServiceCollection"/> for chaining purposes.</returns>
        public static IServiceCollection AddXunitLogging(this IServiceCollection services, Action<XunitLoggersLoggerConfiguration>? configure = null)
        {
            services.TryAddSingleton<ITestOutputHelperAccessor, DefaultTestOutputHelperAccessor>();
            // ClearProviders drops the ILoggerProvider registrations made before this call.
            // Providers added afterwards remain.
            services.AddLogging(builder => builder.ClearProviders()
                                                      .AddXunitLogger(configure));
            return services;
        }

        internal static ILoggingBuilder AddXunitLogger(this ILoggingBuilder builder)
        {
            builder.AddConfiguration();
            // TryAddEnumerable keeps repeated calls from registering the provider twice.
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, XunitLoggerProvider>());
            LoggerProviderOptions.RegisterProviderOptions<XunitLoggersLoggerConfiguration, XunitLoggerProvider>(builder.Services);
            return builder;
        }

        internal static ILoggingBuilder AddXunitLogger(this ILoggingBuilder builder, Action<XunitLoggersLoggerConfiguration>? configure)
        {
            builder.AddXunitLogger();
            if (configure != null)
            {
                // Registered after the configuration binding, so values set by the callback are
                // applied after the configuration binding.
                builder.Services.Configure(configure);
            }
            return builder;
        }
    }
}
