namespace DortaTor.Vector.Scripting
{
	/// <summary>
	/// This base class allows for interpretation of script commands into strongly-typed invocations and communicates over a transport.
	/// </summary>
	public abstract class ScriptManagerBase : IScriptCommandHandler
	{
		/// <summary>
		/// The root <see cref="ScriptConfig"/> of the scripting manager.
		/// </summary>
		public ScriptConfig Config
		{
			get;
		}

		/// <summary>
		/// Takes a script command containing commands and parameters and invokes objects and methods in the <see cref="Config"/> object to return a script response with information.
		/// </summary>
		/// <param name="command">The command to invoke objects and methods with.</param>
		/// <returns>The response string containing return values and invocation information.</returns>
		public string ProcessCommand( string command )
		{
			return RunCommand( command );
		}

		/// <summary>
		/// Actually implements the command execution and type conversion used by <see cref="ProcessCommand"/>.
		/// </summary>
		/// <param name="command">The command to invoke objects and methods with.</param>
		/// <returns>The response string containing return values and invocation information.</returns>
		protected abstract string RunCommand( string command );

		/// <summary>
		/// Creates a <see cref="ScriptManagerBase"/> instance based on a specific configuration.
		/// </summary>
		/// <param name="config">The <see cref="ScriptConfig"/> containing the object and method information.</param>
		protected ScriptManagerBase( ScriptConfig config )
		{
			this.Config = config;
		}
	}
}
