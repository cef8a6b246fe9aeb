/*
 * Builds the SimpleInjector container for one of two windows, on top of a shared container built
 * by the wrapped common builder. WithMainUiWindow and WithXmlWindow set flags that Build reads;
 * the main window wins if both are set, and with neither set the common container is returned
 * unchanged. Each branch registers the models, commands, web service client parts and presenters
 * its window resolves, and wraps IIndberetter (and, for the main window, IR75Client) in
 * decorators. The DoNotIndberet and DoNotInvokeR75Backend settings add fake and delaying
 * decorators, so the windows can run without calling the real back end.
 */
using System;
using System.Reflection;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Command;
using Dk.Zentevia.Tax.SAPro.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Presentation;
using Dk.Zentevia.Tax.SAPro.Ui;
using SimpleInjector;
using IWinMessages = Dk.Zentevia.Tax.SAPro.Model.IWinMessages;

namespace Dk.Zentevia.Tax.SAPro
{
  internal class ContainerBuilder : IContainerBuilder
  {
    private readonly IContainerBuilder _common;
    private bool _withMainUiWindow;
    private bool _withXmlWindow;
    private readonly ISettingsAdapter _settingsAdapter;

    internal ContainerBuilder(IContainerBuilder common, ISettingsAdapter settingsAdapter)
    {
      _common = common ?? throw new ArgumentNullException(nameof(common));
      _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
    }

    public Container Build()
    {
      // Window-specific registrations are added to the container returned by the common builder,
      // so both branches share its registrations.
      var container = _common.Build();

      if (_withMainUiWindow)
      {
        container = RegisterContainersForMainWindow(container);
        return container;
      }

      if (_withXmlWindow)
      {
        container = RegisterContainersForXmlWindow(container);
        return container;
      }

      return container;
    }

    public ContainerBuilder WithMainUiWindow()
    {
      _withMainUiWindow = true;
      return this;
    }

    public ContainerBuilder WithXmlWindow()
    {
      _withXmlWindow = true;
      return this;
    }

    private Container RegisterContainersForMainWindow(Container container)
    {
      // Register without a lifestyle uses SimpleInjector's default transient lifestyle, giving a
      // new instance on each resolve; RegisterSingleton gives one instance per container.
      container.Register<IWinMessages, WinMessages>();

      container.RegisterSingleton<ITemplateData, TemplateData>();
      container.RegisterSingleton<INovaXml, NovaXml>();
      // The initializer runs once on the singleton NovaXml right after it is created, before any
      // consumer receives it.
      container.RegisterInitializer<NovaXml>(instance => instance.Initialize());

      container.RegisterSingleton<ISaProData, SaProData>();
      // ITransientData is transient while ISaProData is a singleton, so each resolve gets a fresh
      // nested TransientData.
      container.Register<ITransientData, SaProData.TransientData>();
      container.Register<IExecuteProcess, ExecuteWindowsProcess>();


      container.Register<ICommandFactory, CommandFactory>();
      container.Register<IRewriteResultatXmlForOtherPersonCommand, RewriteResultatXmlForOtherPersonCommand>();
      container.Register<ISaProLogViewCommand, SaProLogViewCommand>();
      container.Register<IXmlViewCommand, XmlViewCommand>();
      container.Register<ICleanupPeskyNullFilesCommand, CleanupPeskyNullFilesCommand>();
      container.Register<IShowSaProHelpCommand, ShowSaProHelpCommand>();

      // Model/NovaToDomain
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
      // Registers the open generic ITypeConverter<> against the implementation types listed by
      // Types.GetTypeConverterImplementors, so each closed ITypeConverter<T> resolves to its
      // matching converter.
      container.Register(typeof(ITypeConverter<>), Types.GetTypeConverterImplementors());
      // Every non-generic implementation of ITypeBuilder<> found in the assembly that declares the
      // interface is registered for its closed type.
      container.Register(typeof(ITypeBuilder<>), typeof(ITypeBuilder<>).Assembly);
      container.Register<ISelvangivelseFactory, SelvangivelseFactory>();
      container.Register<IVmBuilder, Model.SkemaVm.VmBuilder>();

      // The same ReadOnlyProperties class serves two interfaces; being transient, each resolve of
      // either interface gets its own instance.
      container.Register<IFilePaths, ReadOnlyProperties>();
      container.Register<IReadOnlyProperties, ReadOnlyProperties>();
      
      container.Register<IJumpElementToNovaConverter, JumpElementToNovaConverter>();
      container.Register<IJumpToFeltInNovaCommand, JumpToFeltInNovaCommand>();

      // Webservice client
      container.Register<IRequestDataFactory, RequestDataFactory>();
      container.Register<IOpretServicePortTypeClientFactory, OpretServicePortTypeClientFactory>();
      container.Register<IIndberetFactory, IndberetFactory>();
      container.Register<IIndberetTask, IndberetTask>();
      container.Register<IFetchAndMergeR75DataTask, FetchAndMergeR75DataTask>();
      container.Register<IR75Client, R75Client>();
      container.Register<IR75XmlFromFile, R75XmlFromFile>();
      // SimpleInjector applies decorators in registration order, the last registered being
      // outermost; with DoNotInvokeR75Backend set, a resolved IR75Client is SleepyR75Client around
      // FakeR75ClientDecorator around this persister around R75Client.
      container.RegisterDecorator<IR75Client, R75ClientResponsePersisterDecorator>();
      container.Register<IR75Factory, R75Factory>();
      container.Register<IR75DataMerger, R75DataMerger>();
      container.Register<IR75Db, R75Db>();
      // Every IR75Db resolves to R75DbErrorDecorator wrapping R75Db.
      container.RegisterDecorator<IR75Db, R75DbErrorDecorator>();

      container.Register<IResponseToNovaConverter, ResponseToNovaConverter>();

      container.Register<IIndberetter, Indberetter>();
      if (_settingsAdapter.DoNotIndberet)
      {
        // These two decorators are registered before the data updater, persister and error
        // handler, so they sit innermost, directly around Indberetter, and the outer decorators
        // see their fake result as if it came from the real call.
        container.RegisterDecorator<IIndberetter, FakeIndberetterDecorator>();
        // The fake is set up to return a canned error message, a file path for its PDF, and a
        // response built by its factory.
        container.RegisterInitializer<FakeIndberetterDecorator>(instance =>
        instance
          .WithPdfFilePath("SAPro.exe.config")
          .WithError("Info: Fake errormessage. The rest is the result message")
          .WithResponseFromFactory());

        container.RegisterDecorator<IIndberetter, SleepyIndberetterDecorator>();
        // SetSleepSeconds(1) adds a delay of one second around each fake submission.
        container.RegisterInitializer<SleepyIndberetterDecorator>(instance =>
          instance.SetSleepSeconds(1));
      }

      container.RegisterDecorator<IIndberetter, IndberetterDataUpdaterDecorator>();
      container.RegisterDecorator<IIndberetter, IndberetterPersisterDecorator>();
      // The error handler is registered last, so it is the outermost IIndberetter and sees
      // exceptions from every inner decorator and from Indberetter.
      container.RegisterDecorator<IIndberetter, IndberetterErrorHandlerDecorator>();
      
      if (_settingsAdapter.DoNotInvokeR75Backend)
      {
        container.RegisterDecorator<IR75Client, FakeR75ClientDecorator>();
        // The fake R75 client is given the file path from LoadR75FromFilePath in settings.
        container.RegisterInitializer<FakeR75ClientDecorator>(instance => instance.WithFile(_settingsAdapter.LoadR75FromFilePath));

        container.RegisterDecorator<IR75Client, SleepyR75Client>();
        container.RegisterInitializer<SleepyR75Client>(instance => instance.SetSleepSeconds(1));
      }
      
      // Presentation
      container.Register<IPdf, Pdf>();
      container.Register<IFeltPrinter, FeltPrinter>();
      container.Register<ISkemaFeltFilterResolver, SkemaFeltFilterResolver>();
      container.Register<IBasePdfSkemaFeltVisibility, BasePdfSkemaFeltVisibility>();
      container.Register<IKanIkkeIndberettesSkemaFeltVisibility, KanIkkeIndberettesSkemaFeltVisibility>();
      container.Register<IKanIndberettesFravalgtSkemaFeltVisibility, KanIndberettesFravalgtSkemaFeltVisibility>();
      container.Register<IKanIndberettesTilvalgtSkemaFeltVisibility, KanIndberettesTilvalgtSkemaFeltVisibility>();
      container.Register<IFeltLaastSkemaFeltVisibility, FeltLaastSkemaFeltVisibility>();
      container.Register<IViewState, ViewState>();
      container.Register<IDomainDataPresenter, DomainDataPresenter>();
      container.Register<Tax.Common.INotifier<DomainDataPresenter.ChangeIn>, Tax.Common.Notifier<DomainDataPresenter.ChangeIn>>();
      // The windows and dialog are registered as concrete types so they can be resolved directly
      // with their dependencies injected.
      container.Register<IndberetWindow>();
      container.Register<AfstemningWindow>();
      container.Register<EditCommentDialog>();

      // The full namespace separates this Ui class from the Ui namespace imported above.
      container.Register<IUi, Dk.Zentevia.Tax.SAPro.Ui.Ui>();
      return container;
    }

    private Container RegisterContainersForXmlWindow(Container container)
    {
      container.Register<IWinMessages, WinMessages>();

      // Only the XML window registers this validator for the command-line arguments.
      container.Register<Tax.Common.IValidator<ICommandlineArgs>, TestCommandlineValidator>();
      // Here request data is built from XML, and responses are converted with the XML-view
      // converter on the next lines, instead of the main window's implementations.
      container.Register<IRequestDataFactory, RequestDataFromXmlFactory>();
      container.Register<IOpretServicePortTypeClientFactory, OpretServicePortTypeClientFactory>();
      container.Register<IIndberetFactory, IndberetFactory>();
      container.Register<IResponseToNovaConverter, ResponseToNovaConverterForXmlView>();
      container.Register<IPersonXmlParser, PersonXmlParser>();
      container.Register<IPersonXmlConverter, PersonXmlConverter>();
      container.Register<ISimpleXmlValidator, SimpleXmlValidator>();
      container.Register<IIndberetter, Indberetter>();
      container.Register<IIndberetTask, IndberetTask>();
      container.Register<ICleanupPeskyNullFilesCommand, CleanupPeskyNullFilesCommand>();

      if (_settingsAdapter.DoNotIndberet)
      {
        container.RegisterDecorator<IIndberetter, FakeIndberetterDecorator>();
        // In this branch the fake is set to throw an InvalidOperationException, so the error
        // handler's exception path can be exercised.
        container.RegisterInitializer<FakeIndberetterDecorator>(instance =>
          instance.WithPdfFilePath("SAPro.exe.config").WithException(new InvalidOperationException("Test behavior with exceptions")));

        container.RegisterDecorator<IIndberetter, SleepyIndberetterDecorator>();
        container.RegisterInitializer<SleepyIndberetterDecorator>(instance =>
          instance.SetSleepSeconds(1));
      }

      // The XML window has no data updater decorator, so with DoNotIndberet the chain is error
      // handler, persister, sleepy, fake, Indberetter.
      container.RegisterDecorator<IIndberetter, IndberetterPersisterDecorator>();
      container.RegisterDecorator<IIndberetter, IndberetterErrorHandlerDecorator>();

      container.Register<IMainXmlPresenter, MainXmlPresenter>();
      container.Register<Tax.Common.INotifier<MainXmlPresenter.ChangeIn>, Tax.Common.Notifier<MainXmlPresenter.ChangeIn>>();

      container.Register<SaProTestWindow>();

      return container;
    }
  }
}
