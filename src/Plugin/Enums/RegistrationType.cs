namespace Plugin.App.Enums
{
    /// <summary>
    /// Способ регистрации гостя в SailPlay
    /// </summary>
    public enum RegistrationType
    {
        Auto
    }
}
