namespace DortaTor.Csa.Plugins
{
    public enum PluginPresence
    {
        /// <summary>
        /// None is the default value, so a plug-in is treated as absent until shown otherwise.
        /// </summary>
        None,
        Local,

        /// <summary>
        /// The plug-in is built from source in the developer's folder (%ACEDEBUGPLUGINS%).
        /// </summary>
        SourceCode,

        /// <summary>
        /// The name the vector generator node reads for an installed plug-in, whose folder its tools are found in.
        /// </summary>
        DistributionAndTools = Local
    }
}
