using System;
using System.Diagnostics.CodeAnalysis;

namespace DortaTor.Csa.Settings
{
	/// <summary>
	/// This defines the settings group and identifies the settings class as a global one.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class GlobalSettingsAttribute : Attribute
	{ }
}
