namespace Plugin.App.Enums
{
    /// <summary>
    /// Результат проверки промокода
    /// </summary>
    public enum PromocodeStatus
    {
        Success,
        NotFound,
        NotAvailable,
        NotAdded
    }
}
