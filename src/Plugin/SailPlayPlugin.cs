/*
 * Builds the plugin's services by hand when the till constructs the plugin: a file logger and a
 * config file both placed beside the plugin assembly, a SailPlay client at the configured URL, and
 * a single ExternalDataService shared by every service so they all read and write the same order
 * keys. It adds a "Гость" button to the order edit screen; each press builds a new screen and
 * GuestCheckinViewModel for that button's order and navigates to it. Everything put into the
 * CompositeDisposable is released together when the till disposes the plugin.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using Clients.SailPlay;
using Plugin.App.Models.Configs;
using Plugin.App.Services;
using Plugin.App.Services.SailPlay;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Controls;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App
{
    /// <summary>
    /// Плагин SailPlay для iikoFront: касса создаёт его при загрузке
    /// </summary>
    public sealed class SailPlayPlugin : IFrontPlugin
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public SailPlayPlugin()
        {
            // CodeBase is a URI, so LocalPath turns it into a file path. The logs folder and the
            // config file are then found next to the plugin DLL rather than in the till's working
            // directory.
            var directory = Path.GetDirectoryName(new Uri(typeof(SailPlayPlugin).Assembly.CodeBase).LocalPath);
            var logger = new LoggerConfiguration().WriteTo.File(Path.Combine(directory, "logs", "sailplay.log")).CreateLogger();
            var configurationService = new RemoteConfigurationService<SailPlayPluginConfig>(Path.Combine(directory, "SailPlayPluginConfig.json"));
            var operationService = PluginContext.Operations;
            // The URL is read from configuration once, here at construction.
            var client = new SailPlayClient(configurationService.Get().SailPlayUrl);
            var externalDataService = new ExternalDataService(operationService);
            var sailPlayUserService = new SailPlayUserService(client, externalDataService, logger);
            var orderUserService = new OrderUserService(externalDataService);
            var viewService = new ViewService(orderUserService, externalDataService);
            var validateService = new ValidateService();
            var dialogService = new DialogService();
            var quickCheckinService = new QuickCheckinService(configurationService, viewService, sailPlayUserService, orderUserService,
                operationService, validateService, new OrderPromocodeService(client, externalDataService), externalDataService,
                dialogService, PluginContext.Notifications, logger);

            _disposables.Add(quickCheckinService);
            _disposables.Add(operationService.AddButtonToOrderEditScreen("Гость", button =>
            {
                var screen = new AppRouterScreen();
                var viewModel = new GuestCheckinViewModel(configurationService, logger, dialogService, viewService, sailPlayUserService,
                    externalDataService, orderUserService, button.OperationService, button.ViewManager, button.Order, screen,
                    validateService, quickCheckinService);
                // These subscriptions go into the plugin-wide container, so they are released only
                // when the plugin is disposed, not when the screen closes, and each press adds
                // more.
                viewModel.InitSubscriptions(_disposables);
                // The ReactiveUI command runs only when subscribed, so without Subscribe nothing
                // would be shown.
                screen.Router.Navigate.Execute(viewModel).Subscribe();
            }));
            _disposables.Add(logger);
        }

        public void Dispose() => _disposables.Dispose();
    }
}
