/*
 * Serializable argument type for plugin-install exceptions, carrying no data of its own.
 */
using System;

namespace DortaTor.Csa.Plugins
{
    using DortaTor.Csa.Exceptions;

    [Serializable]
    public sealed class PluginInstallExceptionArgs : ExceptionArgs
    {
        public PluginInstallExceptionArgs()
        {
        }
    }
}
