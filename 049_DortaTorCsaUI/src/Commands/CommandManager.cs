namespace DortaTor.Csa.UI.Commands
{
    using DortaTor.Csa.Factories;

    /// <summary>
    /// Hands out the registered commands by name, e.g. "Csa.ManagePlugins".
    /// </summary>
    public class CommandManager
    {
        private readonly ITypeFactory<CommandBase> commandFactory;

        public CommandManager(ITypeFactory<CommandBase> commandFactory)
        {
            commandFactory.AssertNotNull(nameof(commandFactory));
            this.commandFactory = commandFactory;
        }

        /// <summary>
        /// Gets the command registered under the name.
        /// </summary>
        public CommandBase this[string commandName] => this.commandFactory.GetById(commandName);
    }
}
