/*
 * Builds the Simple Injector container for the application, where services are transient unless
 * registered otherwise. The passed-in app instance and raw argument array feed the registrations.
 * Argument parsing runs once, as initializers on singletons. Command line validation is assembled
 * as a decorator chain around the base validator.
 */
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Registry;
using Dk.Zentevia.Tax.SAPro.Registry;
using log4net;
using SimpleInjector;
using System;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class BaseContainerBuilder : IContainerBuilder
    {
        private readonly string[] _args;
        private readonly ISaProApp _saProApp;

        public BaseContainerBuilder(ISaProApp saProApp, string[] args)
        {
            _saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        public Container Build()
        {
            var container = new Container
            {
                Options =
                {
                    DefaultLifestyle = Lifestyle.Transient
                }
            };

            container.RegisterInstance(_saProApp);

            // Each consumer gets a Log4NetAdapter closed over its own implementation type, one
            // singleton per closed type. A direct resolve with no consumer falls back to object,
            // and the predicate accepts every request.
            container.RegisterConditional(
                typeof(ILog),
                c => typeof(Log4NetAdapter<>).MakeGenericType(c.Consumer?.ImplementationType ?? typeof(object)),
                Lifestyle.Singleton,
                c => true);

            container.Register<IStartup, Startup>();

            container.Register<IRegistry, Dk.Zentevia.Tax.Common.Registry.Registry>(Lifestyle.Singleton);
            container.RegisterDecorator<IRegistry, RegistryErrorDecorator>(Lifestyle.Singleton);

            container.RegisterSingleton<IFileSystem, FileSystem>();

            container.RegisterSingleton<ICommandlineArgs, CommandlineArgs>();
            // The initializer parses the raw arguments right after the singleton is created;
            // MetaArgs then wraps it and runs ParseMeta when it is created itself.
            container.RegisterInitializer<CommandlineArgs>(args => args.ParseArgs(_args));
            container.RegisterDecorator<ICommandlineArgs, MetaArgs>(Lifestyle.Singleton);
            container.RegisterInitializer<MetaArgs>(args => args.ParseMeta());

            container.RegisterSingleton<ISettingsAdapter, SettingsAdapter>();

            container.Register<ICommandlineValidator, CommandlineValidator>();
            // Later decorators wrap earlier ones, so a Validate call enters the file decorator,
            // then the log4net one, then the application rules, and reaches CommandlineValidator
            // last. Each one appends its findings after the inner results.
            container.RegisterDecorator<ICommandlineValidator, AppLogicCommandlineValidatorDecorator>();
            container.RegisterDecorator<ICommandlineValidator, Log4NetCommandlineValidatorDecorator>();
            container.RegisterDecorator<ICommandlineValidator, FileCommandlineValidatorDecorator>();

            return container;
        }
    }
}
