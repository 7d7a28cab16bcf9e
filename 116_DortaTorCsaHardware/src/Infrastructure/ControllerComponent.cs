namespace DortaTor.Csa.Hardware.Infrastructure
{
	using System.ComponentModel.Design;
	using DortaTor.Csa.Evaluation;
	using DortaTor.Csa.Objects;

    /// <summary>
    /// Interface to component that provides control aspects of a system board.
    /// </summary>
    public interface IControllerComponent : IEvalComponent
    {
		/// <summary>
		/// Gets the <see cref="IController"/> instance from which this component receives its services.
		/// </summary>
		IController Controller { get; }

		/// <summary>
		/// Gets the <see cref="IControllerAcquirer"/> instance being used to acquire an instance 
		/// of <see cref="IController"/>.
		/// </summary>
		IControllerAcquirer Acquirer { get; }
	}

	/// <summary>
	/// Interface to component builder that requires a <see cref="ControllerManager"/> instance to create
	/// <see cref="IControllerComponent"/> component instances.
	/// </summary>
	internal interface IControllerComponentBuilder : IEvalComponentRepository
	{
		/// <summary>
		/// Gets or sets the <see cref="ControllerManager"/> instance that owns this builder.
		/// </summary>
		ControllerManager Manager { get; set; }
	}
}
