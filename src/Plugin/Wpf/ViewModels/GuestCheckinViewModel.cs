/*
 * Drives a guest check-in screen for one order: it shows the phone already attached to the order,
 * lets the user type a phone or scan a code, then looks up or registers the guest and navigates to
 * the loyalty view. Load, Continue and Close are blocking methods; each command wraps one of them
 * in a task started through the main-thread scheduler, and the method sends UI changes back
 * through the host view's Dispatcher. The config, Phone and the status panel properties are the
 * shared state. The constructor already starts LoadCommand, while the owner must call
 * InitSubscriptions to get error logging, config refresh, scan handling and phone normalisation.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Models.Configs;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Controls;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.Wpf.ViewModels
{
    public partial class GuestCheckinViewModel : ReactiveObject, IRoutableViewModel, Splat.IEnableLogger
    {
        /// <summary>
        /// Status text used whenever the panel is in Info state; SetStatusPanel shows it for Info
        /// no matter which message is passed.
        /// </summary>
        private const string DefaultStatusMessage =
            "Чтобы зачекинить гостя, введите номер телефона или отсканируйте QR код.";

        private readonly ILogger                  _logger;
        private readonly IDialogNotifyService     _notifyService;
        private readonly IViewService             _viewService;
        private readonly ISailPlayUserService     _sailPlayUserService;
        private readonly IOrderUserService        _orderUserService;
        private readonly IOperationService        _operationService;
        private readonly IOrder                   _order;
        /// <summary>
        /// Its token is passed only to the LoadCommand run started in the constructor.
        /// </summary>
        private readonly CancellationTokenSource  _tokenSource;
        private readonly IValidateService         _validateService;
        private readonly IExternalDataService     _externalDataService;
        private readonly IQuickCheckinService     _quickCheckinService;
        private readonly RemoteConfigurationService<SailPlayPluginConfig> _configurationService;
        /// <summary>
        /// Not readonly because the Changed subscription replaces it; the scan rule reads it at the
        /// moment each barcode arrives.
        /// </summary>
        private SailPlayPluginConfig              _config;

        /// <summary>
        /// Конструктор. <inheritdoc cref="GuestCheckinViewModel" />
        /// </summary>
        public GuestCheckinViewModel(RemoteConfigurationService<SailPlayPluginConfig> configurationService,
            ILogger                                                                    logger,
            IDialogNotifyService                                                       notifyService,
            IViewService                                                               viewService,
            ISailPlayUserService                                                       sailPlayUserService,
            IExternalDataService                                                       externalDataService,
            IOrderUserService                                                          orderUserService,
            IOperationService                                                          operationService,
            IViewManager                                                               viewManager,
            IOrder                                                                     order,
            IScreen                                                                    screen,
            IValidateService                                                           validateService,
            IQuickCheckinService                                                       quickCheckinService)
        {
            // Set first so the panel has text even when Load later fails.
            StatusMessage = DefaultStatusMessage;

            _logger              = logger;
            _notifyService       = notifyService;
            _viewService         = viewService;
            _sailPlayUserService = sailPlayUserService;
            _orderUserService    = orderUserService;
            _operationService    = operationService;
            _validateService     = validateService;
            _externalDataService = externalDataService;
            _quickCheckinService = quickCheckinService;

            ViewManager  = viewManager;
            _order       = order;
            HostScreen   = screen;
            _tokenSource = new();

            _configurationService = configurationService;
            // Snapshot taken at construction; later remote changes reach the view model only
            // through the Changed subscription in InitSubscriptions.
            _config               = _configurationService.Get();

            RangeCountCharCardNumber = _config.RangeCountCharCardNumber;
            IsAcceptManualCheckIn    = _config.IsAcceptManualCheckIn;

            // Initial prefix; once OnPhoneChange is subscribed, clearing the field or leaving only
            // "+" puts the current culture's code back.
            Phone = "+7";

            // Close is enabled only while the router's navigation stack holds at least one entry.
            CanCloseObservable = this.WhenAnyValue(x => x.HostScreen.Router.NavigationStack.Count)
                                     .Select(count => count > 0);

            // Continue is enabled by the same phone validation that Continue itself uses, and the
            // check reruns on every change of Phone.
            CanContinueObservable = this.WhenAnyValue(x => x.Phone, CanContinue);

            #region Commands

            LoadCommand    = ReactiveCommand.CreateFromObservable(LoadObservable);
            ContinueCommand = ReactiveCommand.CreateFromObservable<bool, Unit>(
                ContinueObservable,
                CanContinueObservable);

            CloseCommand       = ReactiveCommand.CreateFromObservable(CloseObservable, CanCloseObservable);
            
            // Executed during construction and not awaited; failures inside Load are caught and
            // logged by Load itself.
            LoadCommand.Execute()
                       .RunAsync(_tokenSource.Token);
            #endregion
        }

        /// <summary>
        /// The caller owns the disposables, and disposing them ends every subscription made here.
        /// </summary>
        public void InitSubscriptions(CompositeDisposable disposables)
        {
            // Observing ThrownExceptions keeps command failures away from ReactiveUI's default
            // exception handler and sends them to the log.
            LoadCommand.ThrownExceptions.Subscribe(ex =>
                           {
                               _logger.Error(ex, ex.Message);
                           })
                       .DisposeWith(disposables);

            ContinueCommand.ThrownExceptions.Subscribe(ex =>
                               {
                                   _logger.Error(ex, ex.Message);
                               })
                           .DisposeWith(disposables);

            CloseCommand.ThrownExceptions.Subscribe(ex =>
                            {
                                _logger.Error(ex, ex.Message);
                            })
                        .DisposeWith(disposables);

            // Null configs are filtered out, so _config is never replaced with null here; the two
            // bound properties follow each new config.
            _configurationService.Changed.Where(q => q is not null)
                                 .Subscribe(conf =>
                                  {
                                      _config                  = conf;
                                      RangeCountCharCardNumber = conf.RangeCountCharCardNumber;
                                      IsAcceptManualCheckIn    = conf.IsAcceptManualCheckIn;
                                  })
                                 .DisposeWith(disposables);

            // The raw scan is passed through the scan rule of the current config before
            // OnBarcodeScanned sees it.
            _notifyService.BarcodeScanned
                          .WhereNotNull()
                          .Subscribe(s => OnBarcodeScanned(s.UseScanRule(_config)))
                          .DisposeWith(disposables);

            // WhenAnyValue emits the current value immediately, so an empty phone is normalised as
            // soon as this subscription starts.
            this.WhenAnyValue(vm => vm.Phone)
                .Subscribe(OnPhoneChange)
                .DisposeWith(disposables);
        }

        #region Public Properties

        [Reactive]
        public partial string Phone { get; set; }

        [Reactive]
        public partial string RangeCountCharCardNumber { get; set; }

        [Reactive]
        public partial string StatusMessage { get; set; }

        /// <summary>
        /// Разрешен ручной ввод
        /// </summary>
        [Reactive]
        public partial bool IsAcceptManualCheckIn { get; set; }

        /// <summary>
        /// Состояние панели сообщений
        /// </summary>
        [Reactive]
        public partial StatusPanelState PanelState { get; set; }

        /// <summary>
        /// Null when the host screen is not an AppRouterScreen; the calls that use ?.Invoke then
        /// skip their UI work.
        /// </summary>
        private Dispatcher Dispatcher => (HostScreen as AppRouterScreen)?.View.Dispatcher;

        #endregion

        #region Public methods

        /// <summary>
        /// <inheritdoc cref="IRoutableViewModel" />
        /// </summary>
        public string UrlPathSegment => "GuestCheckinView";

        /// <inheritdoc cref="IRoutableViewModel" />
        public IScreen HostScreen { get; }

        /// <inheritdoc cref="IViewManager" />
        public IViewManager ViewManager { get; }

        /// <inheritdoc cref="LoadCommand" />
        public ReactiveCommand<Unit, Unit> LoadCommand { get; }

        /// <inheritdoc cref="ContinueCommand" />
        public ReactiveCommand<bool, Unit> ContinueCommand { get; }

        /// <inheritdoc cref="CloseCommand" />
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        /// <inheritdoc cref="CanContinueObservable" />
        public IObservable<bool> CanContinueObservable { get; }

        /// <inheritdoc cref="CanCloseObservable" />
        public IObservable<bool> CanCloseObservable { get; }

        /// <summary>
        /// Закрыть окно
        /// </summary>
        public void Close()
        {
            // Any exception from closing is logged and not rethrown, so CloseCommand completes
            // normally.
            try
            {
                Dispatcher.Invoke(() =>
                {
                    (HostScreen as AppRouterScreen)?.View.Close();
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Закрыть
        /// </summary>
        private IObservable<Unit> CloseObservable()
        {
            // StartNew runs Close on a pool thread; Close then marshals the actual window close
            // back through the Dispatcher.
            return System.Reactive.Linq.Observable.StartAsync(() => Task.Factory.StartNew(Close),
                                                              RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Загрузить окно
        /// </summary>
        public void Load()
        {
            try
            {
                ViewManager.SafeChangeProgressBarMessage(
                    "Получение информации о добавленном в заказ пользователе.",
                    _logger);

                // The order's phone is read before entering the Dispatcher, so this service call
                // does not block the UI thread.
                var phone = _orderUserService.GetUserPhone(_order);

                Dispatcher?.Invoke(() =>
                {
                    // With manual entry disallowed, Phone is left as it was and a warning replaces
                    // the default text.
                    if (IsAcceptManualCheckIn)
                    {
                        Phone = phone;

                        SetStatusPanel();
                    }
                    else
                    {
                        SetStatusPanel("Ручной ввод данных клиента не доступен, для добавления гостя к заказу необходимо воспользоваться сканером",
                                       StatusPanelState.Warning);
                    }
                });

                // The progress message is reset on both the success path and the failure path.
                ViewManager.SafeChangeProgressBarMessage("Подождите пожалуйста.", _logger);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);

                ViewManager.SafeChangeProgressBarMessage("Подождите пожалуйста.", _logger);
            }
        }

        /// <summary>
        /// Установить состояние панели сообщений
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="panelState">Состояние панели сообщений</param>
        public void SetStatusPanel(string          message    = null,
                                   StatusPanelState panelState = StatusPanelState.Info)
        {
            // Examples: ("x", Warning) shows "x"; ("x") shows the default text because the state
            // is Info; (null, Error) falls back to the default text.
            PanelState = panelState;
            
            StatusMessage = PanelState == StatusPanelState.Info
                                ? DefaultStatusMessage
                                : message ?? DefaultStatusMessage;
        }

        /// <summary>
        /// Загрузить окно
        /// </summary>
        private IObservable<Unit> LoadObservable()
        {
            // Same pattern as CloseObservable: Load runs on a pool thread and dispatches its own
            // UI updates.
            return System.Reactive.Linq.Observable.StartAsync(() => Task.Factory.StartNew(Load),
                                                              RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Продолжить
        /// </summary>
        public void Continue(bool checkInByHand)
        {
            // Flow: validate the phone and look the guest up by it; on a failed lookup, an offline
            // order attaches the phone locally and leaves, a phone-not-found status registers a
            // new guest, and any other failure shows an error; otherwise the guest is attached
            // when it differs from the order's current one, and the loyalty view opens.
            try
            {
              
                checkInByHand = true;
                // Clears any earlier warning or error back to the default Info text before each
                // attempt.
                Dispatcher.Invoke(() => SetStatusPanel());

                // user stays null when the phone is invalid, so the failure branch below always
                // runs in that case.
                UserData user           = null;
                var checkInType = CheckInType.Unknown;

                if (_validateService.Phone(Phone))
                {
                    ViewManager.SafeChangeProgressBarMessage(
                        "Получение информации о пользователе через номер телефона.",
                        _logger);

                    // Passes the order and the level and action counts from Constants along with
                    // the phone.
                    user = _sailPlayUserService.GetUserDataByPhone(Phone, Constants.ServiceUserInfo.LevelsCount, Constants.ServiceUserInfo.ActionsCount, _order, true);

                    checkInType = CheckInType.Phone;
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        SetStatusPanel("Для продолжения необходимо ввести номер телефона.",
                                       StatusPanelState.Error);
                    });
                }

                if (user is null || user.Status != ResponceStatus.Ok)
                {
                    // For an offline order the guest is attached by phone without the remote
                    // lookup result, and navigation uses the overload with extra arguments before
                    // returning early.
                    if (_order.IsOffline(_externalDataService))
                    {
                        ViewManager.SafeChangeProgressBarMessage("Подождите пожалуйста.", _logger);
                        
                        _orderUserService.AddIikoUserByPhone(_order, Phone, _operationService, checkInByHand);

                        Dispatcher?.Invoke(() =>
                        {
                            _viewService.NavigateToLoyalty(HostScreen,
                                                           ViewManager,
                                                           _operationService,
                                                           _order,
                                                           default,
                                                           true);
                        });

                        return;
                    }

                    // Only the phone-not-found status leads to automatic registration; a null
                    // user, which is what an invalid phone gives, falls to the generic error, and
                    // that message replaces the phone-required text set earlier.
                    if (user?.StatusCode == ResponceStatusCode.PhoneNumberNotFound)
                    {
                        user = _sailPlayUserService.CreateGuest(Phone, RegistrationType.Auto);
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                            SetStatusPanel("Ошибка получения информации о госте",
                                           StatusPanelState.Error);
                        });

                        return;
                    }
                }

                // A null result from CreateGuest stops here without navigation or any change to
                // the status panel.
                if (user is null) return;

                // The order's current guest is compared as an "Id-Phone" string; for example, Id
                // 42 with the same phone on both sides gives equal strings, so the guest is not
                // added again.
                var orderUser = _orderUserService.GetUserData(_order, false);

                if (orderUser is null || $"{orderUser.Id}-{orderUser.Phone}" !=
                    $"{user.Id}-{user.Phone}")
                {
                    // checkInType is always Phone at this point, because a non-null user can only
                    // come from a lookup that ran after the phone was validated.
                    _orderUserService.AddUser(_order, user, checkInType, _operationService, checkInByHand);
                }

                ViewManager.SafeChangeProgressBarMessage("Подождите пожалуйста.", _logger);

                Dispatcher?.Invoke(() =>
                {
                    _viewService.NavigateToLoyalty(HostScreen, ViewManager, _operationService, _order);
                });
            }
            catch (Exception ex)
            {
                // On failure the error is only logged: the status panel is not updated and no
                // navigation happens.
                _logger.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Продолжить
        /// </summary>
        private IObservable<Unit> ContinueObservable(bool checkInByHand)
        {
            // The command parameter is passed straight to Continue, which then runs on a pool
            // thread.
            return System.Reactive.Linq
                         .Observable.StartAsync(() => Task.Factory.StartNew(() => Continue(checkInByHand)),
                                                RxApp.MainThreadScheduler);
        }

        #endregion

        #region Private Methods

        private bool CanContinue(string phone)
        {
            return _validateService.Phone(phone);
        }

        private void OnPhoneChange(string value)
        {
            // An empty value or a lone "+" is replaced with the phone code of the current culture;
            // the assignment fires this handler again with the new value.
            if (string.IsNullOrWhiteSpace(value) || value == "+")
            {
                Dispatcher?.Invoke(() =>
                {
                    Phone = PhoneHelper.GetPhoneCode(CultureInfo.CurrentCulture);
                });
            }
            else
            {
                Dispatcher?.Invoke(() => { });
            }
        }

        private void OnBarcodeScanned(string value)
        {
            // Scans that arrive while another view model is current on the router are ignored.
            if (HostScreen.Router.GetCurrentViewModel() != this) return;

            Dispatcher?.Invoke(() =>
            {
                lock (this)
                {
                    try
                    {
                        // The quick check-in service handles the scanned value and performs its
                        // own navigation.
                        _quickCheckinService.TryHandleAndNavigate(value,
                                                                  _order,
                                                                  ViewManager,
                                                                  _operationService,
                                                                  HostScreen,
                                                                  false);
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Remoting exceptions are swallowed without logging; every other exception
                        // is logged and the scan is dropped.
                        _logger.Error(ex, ex.Message);
                    }
                }
            });
        }
        #endregion
    }
}
