/*
 * Read-only rendering switches that a graph object exposes, such as debug output, hardware
 * acceleration and parallel rendering.
 */
namespace DortaTor.Csa.Evaluation.Data.UI.Interfaces
{
    public interface IGraphPreferences
    {
        bool EnableRenderDebugInfo { get; }
        bool UseAlternativeFillSource { get; }
        bool UseHardwareAcceleration { get; }
        bool UseParallelRendering { get; }
        bool ThrowOnHardwareRendererFailed { get; }
        bool EnableImpossibleMode { get; }
    }
}
