namespace Plugin.App.Enums
{
    /// <summary>
    /// Как открыть экран лояльности
    /// </summary>
    public enum OpenKind
    {
        /// <summary>
        /// Default is the zero value, so a WindowOptions whose OpenKind is never set opens this
        /// way.
        /// </summary>
        Default,
        WithoutActionChoice
    }
}
