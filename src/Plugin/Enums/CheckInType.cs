namespace Plugin.App.Enums
{
    /// <summary>
    /// Способ, которым гость найден
    /// </summary>
    public enum CheckInType
    {
        Unknown,
        Phone,
        Card
    }
}
