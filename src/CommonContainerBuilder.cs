/*
 * Builds a SimpleInjector container by taking the container made by the wrapped builder and adding
 * the registrations shared across the application: tax settings, a certificate adapter on the
 * current user's store, path building, XML serialization and message inspection. The wrapped
 * builder runs first, so its registrations and these land on one container, which is returned for
 * further use.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.Common.Xml;
using SimpleInjector;

namespace Dk.Zentevia.Tax.SAPro
{
    class CommonContainerBuilder : IContainerBuilder
    {
        private readonly IContainerBuilder _baseContainerBuilder;
        private readonly ISaProApp _saProApp;

        public CommonContainerBuilder(IContainerBuilder baseContainerBuilder, ISaProApp saProApp) {
            _baseContainerBuilder = baseContainerBuilder ?? throw new ArgumentNullException(nameof(baseContainerBuilder));
            _saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
        }

        public Container Build() => RegisterBaseAndCommonContainers();

        /// <summary>
        /// The start time is read once, before any registration, so every PathBuilder the container
        /// creates is stamped with the same value.
        /// </summary>
        private Container RegisterBaseAndCommonContainers() {
            var appStarted = _saProApp.AppStartedAt;

            var container = _baseContainerBuilder.Build();

            container.RegisterSingleton<ISaProClientTaxSettings, SaProClientTaxSettings>();
            container.RegisterSingleton<IR75ClientTaxSettings, R75ClientTaxSettings>();
            // The adapter is a singleton, so its initializer runs once and all consumers share one
            // store.
            container.RegisterSingleton<ICertificateAdapter, CertificateAdapter>();
            container.RegisterInitializer<CertificateAdapter>(instance => instance.SetStore(new X509Store(StoreLocation.CurrentUser)));

            container.Register<IPathBuilder, PathBuilder>();
            // PathBuilder is transient, so this initializer runs on each resolve, each time with
            // the captured start time.
            container.RegisterInitializer<PathBuilder>(instance => instance.WithTimeStamp(appStarted));

            container.Register<ISimpleXmlSerializer, SimpleXmlSerializer>();
            // Resolving ISimpleXmlSerializer yields a PrettySerializerDecorator wrapping
            // SimpleXmlSerializer.
            container.RegisterDecorator<ISimpleXmlSerializer, PrettySerializerDecorator>();
            container.Register<ISimpleXmlDeserializer, SimpleXmlDeserializer>();

            container.Register<IMessagePersister, MessagePersister>();
            container.Register<INamedClientMessageInspector, MyClientMessageInspector>();
            container.Register<INamedEndpointBehavior, MyEndpointBehavior>();

            return container;
        }
    }
}
