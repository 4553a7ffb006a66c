/*
 * Shared xUnit class fixture that owns a service collection and lazily builds the root provider
 * from it. The constructor registers the configuration from an optional appsettings.json in the
 * current directory, xUnit logging, options, and the collection and configuration root themselves.
 * On the first RootServiceProvider read, the ConfigureServices callback runs first, then the
 * provider is built, then RootServiceProviderInitCompleted runs, and then the logging accessor
 * receives the stored TestOutputHelper. Because the accessor keeps the helper per async flow, each
 * test calls SetOutputHelper to direct logging to its own output.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Xunit.Abstractions;

namespace MileZo.TestingFramework
{
    public class GenericTestFixture
    {
        /// <summary>
        /// 配置文件
        /// </summary>
        internal IConfigurationRoot Configuration { get; } = new ConfigurationBuilder()
                                                             .SetBasePath(Environment.CurrentDirectory)
                                                             .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
                                                             .Build();

        private readonly IServiceCollection _services;
        
        /// <summary>
        /// 容器
        /// </summary>
        private ServiceProvider _serviceProvider;

        internal Action<IServiceCollection> ConfigureServices { get; set; }

        /// <summary>
        /// Starts signaled, so WaitOne returns at once unless something resets the event.
        /// </summary>
        internal ManualResetEvent ResetEvent { get; } = new ManualResetEvent(true);

        public GenericTestFixture()
        {
            _services = new ServiceCollection();
            _services.AddSingleton<IConfiguration>(Configuration);
            
            _services.AddXunitLogging();
            _services.AddOptions();
        
            // Resolving IServiceCollection returns this same collection instance that the provider
            // is built from.
            _services.AddSingleton<IServiceCollection>(factory =>  _services);
            _services.AddSingleton<IConfigurationRoot>(factory => Configuration);
        }
        
        /// <summary>
        /// Getter - 获取容器
        /// </summary>
        public virtual ServiceProvider RootServiceProvider
        {
            get {
                if (_serviceProvider == null)
                {
                    // Waits up to five seconds. On timeout it returns the provider if another
                    // caller finished building it meanwhile, and throws otherwise.
                    if (!ResetEvent.WaitOne(TimeSpan.FromSeconds(5)))
                    {
                        return _serviceProvider ?? throw new Exception("_serviceProvider再初始化中, 请核对");
                    }

                    // Re-checked after the wait, because another caller may have built the
                    // provider while this one waited.
                    if (_serviceProvider != null)
                    {
                        return _serviceProvider;
                    }
                    
                    // Runs once, just before the build. Services added to the collection after
                    // this point don't reach the built provider.
                    ConfigureServices?.Invoke(_services);
                    
                    _serviceProvider = _services.BuildServiceProvider();

                    // The hook receives the new provider before the output is set and before any
                    // caller gets the provider.
                    RootServiceProviderInitCompleted(_serviceProvider);
                    
                    // AsyncLocal output is set on the building flow; later tests hand theirs on
                    // through SetOutputHelper.
                    _serviceProvider.GetService<Logging.Accessors.ITestOutputHelperAccessor>().SetOutput(this.TestOutputHelper);
              
                }
                return _serviceProvider;
            } 
        }
        
        /// <summary>
        /// root servicePrivider初始化后触发的事件
        /// </summary>
        protected virtual void RootServiceProviderInitCompleted(ServiceProvider serviceProvider)
        {
            
        }
       
        /// <summary>
        /// Stores the helper and, once the provider is built, hands it to the logging accessor.
        /// </summary>
        public virtual void SetOutputHelper(ITestOutputHelper testOutputHelper)
        {
            // Stored so that a provider built later can hand it on. If the provider already
            // exists, the accessor is updated right away.
            this.TestOutputHelper = testOutputHelper;
            _serviceProvider?.GetService<Logging.Accessors.ITestOutputHelperAccessor>().SetOutput(testOutputHelper);
        }
        
        /// <summary>
        /// 单元测试-输出助手
        /// </summary>
        public ITestOutputHelper TestOutputHelper { get; set; }
    }
}
