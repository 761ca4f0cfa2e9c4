namespace VelriLin.ServiceTool.Navigation
{
    /// <summary>
    /// Indices into ShellNavigation.Pages for callers of ShellNavigation.Go.
    /// </summary>
    public static class PageNames
    {
        /// <summary>
        /// The E-Health page (Pages entry 4), where the configuration is completed.
        /// </summary>
        public const int FTWIZARD_CONFIGURATION_COMPLETION = 4;
    }
}
