/*
 * Declares a parameterless, void-returning delegate type for use as a callback.
 */
using System.Windows.Forms;

namespace DortaTor.Vector.AdvancedVectorGenerator
{
	public delegate void dEnterKeyDown();
}
