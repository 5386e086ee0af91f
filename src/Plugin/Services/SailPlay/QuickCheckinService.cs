/*
 * Handles quick check-in QR codes scanned while an order is being edited. Each scan reaches
 * OnBarcodeScanned through the subscription made in the constructor. It then passes the
 * plugin-disabled check, the configured scan rule and the validation service, and is parsed as
 * JSON, optionally after a "oneprice:" prefix. Parsed data may carry a guest (looked up by phone
 * or card, or auto-registered) and/or a promocode. A guest is attached to the order and the
 * loyalty view is opened, while a promocode on its own is only checked and applied. A repeat of
 * the last successfully handled barcode within two seconds is swallowed, and Dispose ends the
 * subscription.
 */
using System;
using Newtonsoft.Json;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Models.Configs;
using Plugin.App.Models.SailPlay;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.Services.SailPlay
{
    /// <summary>
    /// Сервис по работе с функциональностью быстрого чекина
    /// </summary>
    public sealed class QuickCheckinService : IQuickCheckinService, IDisposable
    {
        /// <summary>
        /// Scan subscription created in the constructor; disposing it in Dispose stops
        /// OnBarcodeScanned from being called.
        /// </summary>
        private readonly IDisposable _subscription;
        private readonly RemoteConfigurationService<SailPlayPluginConfig> _configurationService;
        private readonly IViewService _viewService;
        private readonly ISailPlayUserService _sailPlayUserService;
        private readonly IOrderUserService _orderUserService;
        private readonly IOperationService _operationService;
        private readonly IValidateService _validateService;
        private readonly IOrderPromocodeService _promocodeService;
        private readonly IExternalDataService _externalDataService;
        private readonly IDialogService _dialogService;
        private readonly INotificationService _notificationService;
        private readonly ILogger _logger;
        private readonly WindowOptions _windowOptions;

        public QuickCheckinService(
            RemoteConfigurationService<SailPlayPluginConfig> configurationService,
            IViewService viewService,
            ISailPlayUserService sailPlayUserService,
            IOrderUserService orderUserService,
            IOperationService operationService,
            IValidateService validateService,
            IOrderPromocodeService promocodeService,
            IExternalDataService externalDataService,
            IDialogService dialogService,
            INotificationService notificationService,
            ILogger logger)
        {
            _configurationService = configurationService;
            _notificationService = notificationService;
            _externalDataService = externalDataService;
            _viewService = viewService;
            _sailPlayUserService = sailPlayUserService;
            _orderUserService = orderUserService;
            _operationService = operationService;
            _validateService = validateService;
            _promocodeService = promocodeService;
            _dialogService = dialogService;
            _logger = logger;
            // One options instance reused for every loyalty view opened from a scan.
            _windowOptions = new WindowOptions { OpenKind = OpenKind.WithoutActionChoice };
            
#pragma warning disable CA1303 // Do not pass literals as localized parameters
             // Scans are handled from the moment the service is constructed; OnBarcodeScanned
             // returns true when it handled or deliberately ignored a scan, false otherwise.
             _subscription = _notificationService.OrderEditBarcodeScanned
                    .Subscribe(OnBarcodeScanned);
#pragma warning restore CA1303 // Do not pass literals as localized parameters
        }

        /// <summary>
        /// Never throws: a null value (StartsWith fails) or malformed JSON is logged and yields
        /// null, and the JSON text "null" also yields null. Example: "oneprice:{...}" is reduced to
        /// "{...}" before deserializing, while a value without the prefix is deserialized as is.
        /// </summary>
        public QuickCheckinData ConvertFromBarcode(string scanValue)
        {
            try
            {
                if (scanValue.StartsWith("oneprice:"))
                {
                    scanValue = scanValue.Remove(0, "oneprice:".Length);
                }
                _logger.Information("[QC] OnePrice QR scanned: {@QR}", scanValue);
                return JsonConvert.DeserializeObject<QuickCheckinData>(scanValue);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "[QC] Failed to convert scanned OnePrice QR code, ErrorMessage: {ErMsg}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// With tryNavigateOnly false, a value rejected by the validation service returns false
        /// before any parsing; with it true, validation is skipped and parsing decides.
        /// </summary>
        public bool TryHandleAndNavigate(string scanValue, IOrder order, IViewManager viewManager, IOperationService operationService = null, IScreen screen = null, bool tryNavigateOnly = false)
        {
            if (!_validateService.QuickCheckin(scanValue) && !tryNavigateOnly)
            {
                return false;
            }

            return HandleAndNavigate(scanValue, order, viewManager, operationService, screen);
        }

        private bool HandleAndNavigate(string scanValue, IOrder order, IViewManager viewManager, IOperationService operationService = null, IScreen screen = null)
        {
            // Messages here go to the caller's operation service when one is passed, otherwise to
            // the injected one.
            operationService ??= _operationService;

            var quickCheckin = ConvertFromBarcode(scanValue);

            if (quickCheckin == null)
            {
                operationService.AddWarningMessage("Отсканирован некорректный qr-код");
                return false;
            }

            // Guest path: failing to add the guest aborts before any promocode is tried, whereas a
            // failed promocode does not change the result. The guest's normalized phone is passed
            // so the promocode is checked for that guest, and the loyalty view opens regardless of
            // the promocode outcome.
            if (quickCheckin.HasGuest())
            {
                if (!TryAddUser(quickCheckin, operationService, order))
                {
                    _operationService.AddErrorMessage("Не удалось получить информацию о госте.");
                    return false;
                }

                if (quickCheckin.HasPromocode())
                {
                    TryApplyPromocode(quickCheckin.Promocode, order, quickCheckin.GuestInfo.PhoneNumberNormalize);
                }

                _viewService.ShowOrNavigateToLoyalty(screen, order, viewManager, operationService, _windowOptions);
                return true;
            }

            // No guest: the result is true only if the promocode is applied; a rejected promocode
            // returns false without the warning here, since TryApplyPromocode shows its own
            // dialog. Data with neither guest nor promocode gets the invalid-code warning.
            if (quickCheckin.HasPromocode())
            {
                if (TryApplyPromocode(quickCheckin.Promocode, order))
                {
                    _operationService.AddNotificationMessage($"Промокод {quickCheckin.Promocode} применён");
                    return true;
                }
            }
            else
            {
                operationService.AddWarningMessage("Отсканирован некорректный qr-код");
            }

            return false;
        }

        /// <summary>
        /// Raw barcode and UTC time of the last scan that was handled successfully, used to drop a
        /// second delivery of the same scan.
        /// </summary>
        private string _lastBarcode = string.Empty;
        private DateTime _lastScan = DateTime.MinValue;

        private bool OnBarcodeScanned((string Barcode, IOrder order, IOperationService operationService, IViewManager viewManager) arg)
        {
            // Example: the same raw barcode arriving 1.5 s after a success is ignored and reported
            // as handled; at 2.5 s, or with a different barcode, it is processed again.
            if (arg.Barcode == _lastBarcode && DateTime.UtcNow - _lastScan < TimeSpan.FromSeconds(2))
            {
                _logger.Debug("Скан {Barcode} отработал повторно после открытия окна, он будет проигнорирован.", arg.Barcode);
                // Игнорируем скан, он дублируется тем, что был перехвачен ранее
                return true;
            }

            // When the plugin is disabled the scan is left unhandled and nothing is logged.
            if (_configurationService.Get().PluginDisabled)
            {
                return false;
            }

            _logger.Information("[QC] iiko barcode scanned: {ScanValue}", arg.Barcode);
            try
            {
                // The scan rule from the current config transforms the barcode before validation,
                // but the raw barcode is what gets remembered for duplicate detection.
                var barcode = arg.Barcode.UseScanRule(_configurationService.Get());
                if (TryHandleAndNavigate(barcode, arg.order, arg.viewManager, arg.operationService))
                {
                    // Only a successful result is remembered, so a failed scan can be retried
                    // immediately.
                    _lastBarcode = arg.Barcode;
                    _lastScan = DateTime.UtcNow;
                    return true;
                }
            }
            catch (Exception exception)
            {
                // Any exception is logged with the order number and the scan is reported as
                // unhandled.
                _logger.Error(exception, "[QC] При обработке сценария быстрого чекина для заказа №{Number} произошла ошибка: {Message}", arg.order.Number, exception.Message);
            }

            return false;
        }

        /// <summary>
        /// A phone number takes priority over the card code, and checkInType records which of the
        /// two lookups was used.
        /// </summary>
        private bool TryAddUser(QuickCheckinData quickCheckin, IOperationService operationService, IOrder order)
        {
            Clients.SailPlay.Models.UserData userData;

            CheckInType checkInType;

            if (!string.IsNullOrEmpty(quickCheckin.GuestInfo.PhoneNumber))
            {
                userData = _sailPlayUserService.GetUserDataByPhone(
                    quickCheckin.GuestInfo.PhoneNumberNormalize, 
                    Constants.ServiceUserInfo.LevelsCount, 
                    Constants.ServiceUserInfo.ActionsCount, 
                    order, 
                    true);
                checkInType = CheckInType.Phone;
            }
            else
            {
                userData = _sailPlayUserService.GetUserData(
                    quickCheckin.GuestInfo.CodeNumber, 
                    Constants.ServiceUserInfo.LevelsCount, 
                    Constants.ServiceUserInfo.ActionsCount);
                checkInType = CheckInType.Card;
            }


            // For an offline order the lookup result above is ignored and the guest is added by
            // the raw phone number, which is empty when the guest came by card; this always
            // reports success.
            if (order.IsOffline(_externalDataService))
            {
                _orderUserService.AddIikoUserByPhone(order, quickCheckin.GuestInfo.PhoneNumber, operationService, false);
                return true;
            }

            if (userData != null && userData.Status == Clients.SailPlay.Enums.ResponceStatus.Ok)
            {
                _orderUserService.AddUser(order, userData, checkInType, operationService, false);
                return true;
            }

            // Auto-registration runs only when the service answered phone-not-found and the config
            // enables it. It uses the raw phone number and keeps the check-in type chosen above.
            if (userData != null
                && userData.StatusCode == Clients.SailPlay.Enums.ResponceStatusCode.PhoneNumberNotFound
                && _configurationService.Get().AutoRegistrationEnabled)
            {
                userData = _sailPlayUserService.CreateGuest(quickCheckin.GuestInfo.PhoneNumber, RegistrationType.Auto);

                if (userData != null)
                {
                    _orderUserService.AddUser(order, userData, checkInType, operationService, false);
                    return true;
                }
                
                _logger.WithoutSentry().Warning("[QC] Не удалось создать клиента в SailPlay");
                return false;
            }

            // Reached on a null response, any other error status, or phone-not-found with
            // auto-registration turned off.
            _logger.WithoutSentry().Warning("[QC] Не удалось получить информацию о клиенте: {@UserData}", userData);
            return false;
        }

        /// <summary>
        /// Returns true only when the service reports Success. An offline order returns false with
        /// no dialog; the statuses NotFound and NotAvailable and every other status show a dialog;
        /// an exception is only logged, and all of these return false.
        /// </summary>
        private bool TryApplyPromocode(string promocode, IOrder order, string phone = null)
        {
            if (order.IsOffline(_externalDataService))
            {
                return false;
            }

            try
            {
                var status = _promocodeService.CheckPromocode(promocode, phone);

                if (status == PromocodeStatus.Success)
                {
                    try
                    {
                        // The order is fetched again by id so the promocode is added to its
                        // current state rather than the instance passed in;
                        // EntityAlreadyInUseException is swallowed and the call still counts as
                        // success.
                        order = _operationService.GetOrderById(order.Id);
                        _promocodeService.AddPromocode(order, promocode);
                    }
                    catch (EntityAlreadyInUseException)
                    {
                        // ignored
                    }
                    return true;
                }

                if (status == PromocodeStatus.NotFound)
                {
                    _dialogService.ShowNotification("Ошибка добавления промокода", "Промокод не был найден.", "ОК");
                }
                else if (status == PromocodeStatus.NotAvailable)
                {
                    _dialogService.ShowNotification("Ошибка добавления промокода", "Промокод не доступен.", "ОК");
                }
                else
                {
                    _dialogService.ShowNotification("Ошибка добавления промокода", "Промокод не был добавлен.", "ОК");
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, exception.Message);
            }

            return false;
        }

        /// <summary>
        /// Disposing ends scan handling for this instance.
        /// </summary>
        public void Dispose()
        {
            _subscription?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
