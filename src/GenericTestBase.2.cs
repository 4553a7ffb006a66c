/*
 * Base class for xUnit test classes that share one fixture per class and resolve services from the
 * fixture's root provider. The constructor gives the fixture this test's output helper and
 * replaces its ConfigureServices callback. That callback registers the helper and then raises
 * OnConfigureServices. The fixture builds its provider lazily on the first ServiceProvider read,
 * so OnConfigureServices handlers only count if they are attached before that first read. Each
 * resolving helper opens a new scope from the root provider.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit.Abstractions;

namespace MileZo.TestingFramework
{
    public abstract class GenericTestBase<TTestFixture>: Xunit.IClassFixture<TTestFixture> where TTestFixture: GenericTestFixture
    {
        /// <summary>
        /// 测试使用的容器工厂类
        /// </summary>
        protected GenericTestFixture TestFixture { get; }

        /// <summary>
        /// 单元测试: 输出助手
        /// </summary>
        protected ITestOutputHelper TestOutputHelper { get; }
        
        /// <summary>
        /// 配置文件
        /// </summary>
        protected IConfiguration Configuration => TestFixture.Configuration;
        
        /// <summary>
        /// 服务提供商
        /// </summary>
        protected IServiceProvider ServiceProvider => TestFixture.RootServiceProvider;
        
        /// <summary>
        /// 请在容器初始化前调用测试
        /// </summary>
        protected event Action<IServiceCollection> OnConfigureServices;
        
        protected GenericTestBase(GenericTestFixture unitTestFixture, ITestOutputHelper testOutputHelper)
        {
            TestFixture = unitTestFixture;
            TestOutputHelper = testOutputHelper;

            //  重置logger
            unitTestFixture.SetOutputHelper(testOutputHelper);
            
            // The fixture is shared by the whole class but a new test instance is built per test,
            // so each constructor overwrites the callback. The fixture runs it only once, when the
            // provider is first built, so later assignments have no effect.
            unitTestFixture.ConfigureServices = services =>
            {
                services.AddSingleton(testOutputHelper);
                this.OnConfigureServices?.Invoke(services);
            };
        }
        
        /// <summary>
        /// 单元测试打印
        /// </summary>
        /// <param name="message"></param>
        protected void WriteLine(string message)
        {
            TestOutputHelper.WriteLine(message);
        }

        /// <summary>
        /// 通过当前ServiceProvider创建一个scoped 进行使用
        /// </summary>
        protected T GetService<T>()
        {
            // Delegates to GetRequiredService, so an unregistered T throws instead of returning
            // default.
            return GetRequiredService<T>();
        }
        

        /// <summary>
        /// 通过当前ServiceProvider创建一个scoped 进行使用
        /// </summary>
        protected T GetRequiredService<T>()
        {
            // Every call opens a fresh scope, so two calls return different instances of a scoped
            // service, while singletons still come from the root.
            var scope = ServiceProvider.CreateScope();
            return scope.ServiceProvider.GetRequiredService<T>();
        }
        /// <summary>
        /// 通过当前ServiceProvider创建一个scoped 进行使用
        /// 
        /// 依次尝试各构造方法, 通过反射产生对象
        /// </summary>
        protected T TryGetService<T>()
        {
            var scope = ServiceProvider.CreateScope();
            // Builds T through its public constructors, with parameters taken from the scope,
            // instead of looking up a registration for T.
            return scope.ServiceProvider.TryGetService<T>();
        }
        

        /// <summary>
        /// 通过当前ServiceProvider创建一个scoped的ServiceProvider进行使用
        /// </summary>
        protected void ScopedServiceProvider(Action<IServiceProvider> serviceAction)
        {
            // The using disposes the scope, and the disposable scoped and transient services
            // resolved in it, as soon as the action returns.
            using var scope = ServiceProvider.CreateScope();
            serviceAction(scope.ServiceProvider);
        }
        
        /// <summary>
        /// 通过当前ServiceProvider创建一个scoped的ServiceProvider进行使用
        /// </summary>
        protected Task ScopedServiceProvider(Func<IServiceProvider, Task> serviceAction)
        {
            var scope = ServiceProvider.CreateScope();
            return serviceAction(scope.ServiceProvider);
        }
    }   
}
