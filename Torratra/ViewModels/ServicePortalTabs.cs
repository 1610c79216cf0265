namespace Torratra.ViewModels
{
    /// <summary>
    /// The tabs the service portal shows: Basic after the service login, Advanced as well where the engineering
    /// configuration grants the advanced interface (it also runs plain, unencrypted command scripts).
    /// </summary>
    public enum ServicePortalTabs
    {
        /// <summary>
        /// Basic is the default value, so the portal starts with Basic.
        /// </summary>
        Basic,
        Advanced
    }
}
