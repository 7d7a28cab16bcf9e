using DortaTor.Csa.Exceptions;

namespace DortaTor.Csa.Dialogs
{
    /// <summary>
    /// Extension methods for the <see cref="IMessageBoxService"/> type.
    /// </summary>
    public static class MessageBoxServiceExtensions
    {
        /// <summary>
        /// Convenience method for displaying a messagebox.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="text">The text.</param>
        /// <returns>MessageBoxResult.</returns>
        public static MessageBoxResult Show(this IMessageBoxService service, string text)
        {
            // Each overload checks the service, then fills unspecified parts with an empty title,
            // an Ok button and no image.
            ExceptionHelpers.AssertParameterNotNull(service, "service");
            // The caller's text is passed on as given; a null text is not checked here.
            var parameters = new MessageBoxParameters(text, string.Empty, MessageBoxButton.Ok, MessageBoxImage.None);
            return service.ShowMessageBox(parameters);
        }

        /// <summary>
        /// Convenience method for displaying a messagebox.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="text">The text.</param>
        /// <param name="title">The title.</param>
        /// <returns>MessageBoxResult.</returns>
        public static MessageBoxResult Show(this IMessageBoxService service, string text, string title)
        {
            ExceptionHelpers.AssertParameterNotNull(service, "service");
            var parameters = new MessageBoxParameters(text, title, MessageBoxButton.Ok, MessageBoxImage.None);
            return service.ShowMessageBox(parameters);
        }

        /// <summary>
        /// Convenience method for displaying a messagebox.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="text">The text.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns>MessageBoxResult.</returns>
        public static MessageBoxResult Show(this IMessageBoxService service, string text, string title, MessageBoxButton buttons)
        {
            ExceptionHelpers.AssertParameterNotNull(service, "service");
            var parameters = new MessageBoxParameters(text, title, buttons, MessageBoxImage.None);
            return service.ShowMessageBox(parameters);
        }

        /// <summary>
        /// Convenience method for displaying a messagebox.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="text">The text.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="image">The image.</param>
        /// <returns>MessageBoxResult.</returns>
        public static MessageBoxResult Show(this IMessageBoxService service, string text, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            ExceptionHelpers.AssertParameterNotNull(service, "service");
            var parameters = new MessageBoxParameters(text, title, buttons, image);
            return service.ShowMessageBox(parameters);
        }
    }
}
