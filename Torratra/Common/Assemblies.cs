namespace Torratra.Common {
    /// <summary>
    ///     The application's assemblies, by name, for ApplicationAssemblies.
    /// </summary>
    public enum Assemblies {
        /// <summary>
        /// The only entry; its name itself identifies the assembly, so renaming it changes which
        /// assembly is meant.
        /// </summary>
        Torratra
    }
}
