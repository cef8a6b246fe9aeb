/*
 * Both methods stack CommonContainerBuilder on BaseContainerBuilder and then add the window's own
 * registrations on top. Both set app.Container first, so TestSaProApp.GetInstance forwards to the
 * new container. MainWindow returns the container unresolved, so a test can still add or override
 * registrations before its first GetInstance, as SubmitTests does for IFileSystem. XmlWindow
 * resolves its presenter at once, which locks its container.
 */
using System;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Command;
using Dk.Zentevia.Tax.SAPro.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Presentation;
using SimpleInjector;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    /// <summary>
    /// The main-window container as Program builds it (BaseContainerBuilder, CommonContainerBuilder and
    /// ContainerBuilder's registrations), less what needs WPF, which Mono lacks: the windows, IUi, IWinMessages and
    /// the classes that show messages (Pdf, FeltPrinter, DomainDataPresenter). The ITypeBuilder scan of the program's
    /// assembly would load its WPF types, so the four builders are named.
    /// </summary>
    internal static class TestContainer
    {
        public static Container MainWindow(TestSaProApp app, string[] args)
        {
            var container = new CommonContainerBuilder(new BaseContainerBuilder(app, args), app).Build();
            // TestSaProApp.GetInstance forwards to Container, so without this line it would have
            // no container to resolve from.
            app.Container = container;

            container.RegisterSingleton<ITemplateData, TemplateData>();
            container.RegisterSingleton<INovaXml, NovaXml>();
            // Initialize runs on every NovaXml the container creates; as a singleton, that happens
            // once per container.
            container.RegisterInitializer<NovaXml>(instance => instance.Initialize());
            container.RegisterSingleton<ISaProData, SaProData>();
            // TransientData is registered transient, so each resolution is new, while ISaProData
            // stays a single shared instance.
            container.Register<ITransientData, SaProData.TransientData>();
            container.Register<IExecuteProcess, ExecuteWindowsProcess>();
            container.Register<ICommandFactory, CommandFactory>();
            container.Register<IRewriteResultatXmlForOtherPersonCommand, RewriteResultatXmlForOtherPersonCommand>();
            container.Register<ICleanupPeskyNullFilesCommand, CleanupPeskyNullFilesCommand>();
            container.RegisterSingleton<INovaAttributeParser, NovaAttributeParser>();
            container.Register<IOioTypeConverter, OioTypeConverter>();
            container.RegisterSingleton<IFormFieldResolver, FormFieldResolver>();
            container.RegisterSingleton<IFeltBuilder, FeltBuilder>();
            container.RegisterSingleton<ISkemaFactory, SkemaFactory>();
            container.RegisterSingleton<IDomainModelService, DomainModelService>();
            container.RegisterSingleton<ISkemaProcessor, SkemaProcessor>();
            container.RegisterSingleton<IDomainModelBuilder, DomainModelBuilder>();
            container.Register<IDomainModelPersister, DomainModelPersister>();
            container.Register<ICommentMerger, CommentMerger>();
            container.Register<ISkatKundeModel, SkatKundeModel>();
            // An open-generic registration: each ITypeConverter<T> resolves to whichever of the
            // types from Types.GetTypeConverterImplementors implements it for that T.
            container.Register(typeof(ITypeConverter<>), Types.GetTypeConverterImplementors());
            // The four builders are listed by hand; any new ITypeBuilder implementation must be
            // added here too.
            container.Register(typeof(ITypeBuilder<>), new[]
            {
                typeof(Model.Builder.UdenlandskLoenBuilder), typeof(Model.Builder.UdenlandskEjendomBuilder),
                typeof(Model.Builder.UdenlandskAktieindkomstBuilder), typeof(Model.Builder.UdenlandskRentefradragBuilder)
            });
            container.Register<ISelvangivelseFactory, SelvangivelseFactory>();
            container.Register<IVmBuilder, SkemaVm.VmBuilder>();
            // ReadOnlyProperties serves two interfaces as transient registrations, so each
            // resolution gets its own instance.
            container.Register<IFilePaths, ReadOnlyProperties>();
            container.Register<IReadOnlyProperties, ReadOnlyProperties>();
            container.Register<IJumpElementToNovaConverter, JumpElementToNovaConverter>();
            container.Register<IJumpToFeltInNovaCommand, JumpToFeltInNovaCommand>();

            container.Register<IRequestDataFactory, RequestDataFactory>();
            container.Register<IOpretServicePortTypeClientFactory, OpretServicePortTypeClientFactory>();
            container.Register<IIndberetFactory, IndberetFactory>();
            container.Register<IIndberetTask, IndberetTask>();
            container.Register<IFetchAndMergeR75DataTask, FetchAndMergeR75DataTask>();
            container.Register<IR75Client, R75Client>();
            container.Register<IR75XmlFromFile, R75XmlFromFile>();
            // SimpleInjector wraps a later-registered decorator around earlier ones. The persister
            // decorator therefore wraps R75Client, and R75DbErrorDecorator wraps R75Db.
            container.RegisterDecorator<IR75Client, R75ClientResponsePersisterDecorator>();
            container.Register<IR75Factory, R75Factory>();
            container.Register<IR75DataMerger, R75DataMerger>();
            container.Register<IR75Db, R75Db>();
            container.RegisterDecorator<IR75Db, R75DbErrorDecorator>();
            container.Register<IResponseToNovaConverter, ResponseToNovaConverter>();
            container.Register<IIndberetter, Indberetter>();
            // Given that ordering, Indberetter sits innermost, wrapped by the data updater, then
            // the persister, with the error handler outermost. The error handler thus sees
            // failures from all the layers inside it.
            container.RegisterDecorator<IIndberetter, IndberetterDataUpdaterDecorator>();
            container.RegisterDecorator<IIndberetter, IndberetterPersisterDecorator>();
            container.RegisterDecorator<IIndberetter, IndberetterErrorHandlerDecorator>();

            container.Register<ISkemaFeltFilterResolver, SkemaFeltFilterResolver>();
            container.Register<IBasePdfSkemaFeltVisibility, BasePdfSkemaFeltVisibility>();
            container.Register<IKanIkkeIndberettesSkemaFeltVisibility, KanIkkeIndberettesSkemaFeltVisibility>();
            container.Register<IKanIndberettesFravalgtSkemaFeltVisibility, KanIndberettesFravalgtSkemaFeltVisibility>();
            container.Register<IKanIndberettesTilvalgtSkemaFeltVisibility, KanIndberettesTilvalgtSkemaFeltVisibility>();
            container.Register<IFeltLaastSkemaFeltVisibility, FeltLaastSkemaFeltVisibility>();
            container.Register<IViewState, ViewState>();
            return container;
        }

        /// <summary>The XML window's container as ContainerBuilder.RegisterContainersForXmlWindow composes it, less the window and IWinMessages.</summary>
        public static IMainXmlPresenter XmlWindow(TestSaProApp app, string[] args)
        {
            var container = new CommonContainerBuilder(new BaseContainerBuilder(app, args), app).Build();
            app.Container = container;
            // The XML window's container gets its own command-line validator here, which
            // MainWindow does not register.
            container.Register<IValidator<ICommandlineArgs>, TestCommandlineValidator>();
            // The request factory and the response converter are the XML-window variants. There is
            // no IndberetterDataUpdaterDecorator, because no domain model exists to update.
            container.Register<IRequestDataFactory, RequestDataFromXmlFactory>();
            container.Register<IOpretServicePortTypeClientFactory, OpretServicePortTypeClientFactory>();
            container.Register<IIndberetFactory, IndberetFactory>();
            container.Register<IResponseToNovaConverter, ResponseToNovaConverterForXmlView>();
            container.Register<IPersonXmlParser, PersonXmlParser>();
            container.Register<IPersonXmlConverter, PersonXmlConverter>();
            container.Register<ISimpleXmlValidator, SimpleXmlValidator>();
            container.Register<IIndberetter, Indberetter>();
            container.Register<IIndberetTask, IndberetTask>();
            // The persister is registered first, so it sits inside the error handler, which is the
            // outermost layer.
            container.RegisterDecorator<IIndberetter, IndberetterPersisterDecorator>();
            container.RegisterDecorator<IIndberetter, IndberetterErrorHandlerDecorator>();
            container.Register<IMainXmlPresenter, MainXmlPresenter>();
            container.Register<INotifier<MainXmlPresenter.ChangeIn>, Notifier<MainXmlPresenter.ChangeIn>>();
            // Resolving here locks the container, and only the presenter is handed back.
            return container.GetInstance<IMainXmlPresenter>();
        }
    }
}
