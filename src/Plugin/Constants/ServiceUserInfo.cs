namespace Plugin.App.Constants
{
    /// <summary>
    /// Сколько уровней и действий гостя запрашивать у SailPlay
    /// </summary>
    public static class ServiceUserInfo
    {
        /// <summary>
        /// Passed as levelsCount whenever the check-in screen looks a guest up by phone.
        /// </summary>
        public const int LevelsCount = 10;

        public const int ActionsCount = 0;
    }
}
