using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Analysis.Interfaces
{
    /// <summary>
    /// Provides an interface that exposes some settings are normally controlled
    /// internally within an analyzer but are made public to allow customizing
    /// them from an external application.
    /// </summary>
    public interface ICustomModifiers
    {
        /// <summary>
        /// Provides a setting to enable/disable toggling of custom user annotations
        /// </summary>
        bool AllowToggleCustomAnnotations { get; set; }

        /// <summary>
        /// Provides a setting to enable/disable toggling of logarithmic axis scales
        /// with from external application.
        /// </summary>
        bool AllowToggleLogAxis { get; set; }

        /// <summary>
        /// Provides a setting to enable/disable showing X measurement annotations on the plot
        /// </summary>
        bool EnableXMeasureAnnotation { get; set; }

        /// <summary>
        /// Provides a setting to enable/disable showing Y measurement annotations on the plot
        /// </summary>
        bool EnableYMeasureAnnotation { get; set; }

        /// <summary>
        /// Provides a setting to enable/disable toggling of cursor modifiers
        /// with from external application.
        /// </summary>
        bool AllowToggleCursorModifier { get; set; }

        /// <summary>
        /// Provides a setting to enable/disable annotations of 3dB points
        /// with from external application.
        /// </summary>
        bool EnableShow3dBAnnotation { get; set; }
    }
}
