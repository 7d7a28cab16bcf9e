namespace DortaTor.Csa.Plugins.Extensions {
    /// <summary>
    /// Identifies what state an extension is in
    /// </summary>
    public enum ExtensionPresence {
        /// <summary>
        /// LoadFailed lets a failed extension stay listed rather than vanish.
        /// </summary>
        Installed,
        LoadFailed
    }
}
