/*
 * Checks that a Yes/No MessageBoxViewModel offers no OK or Cancel command. Running No must raise
 * Finished with No, store No as the result, and give a title that ends with the caption.
 */
using System;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.UI.ViewModels;
using Xunit;

namespace DortaTor.Csa.UI.Tests
{
    public class ViewModelTests
    {
        [Fact]
        public void AYesNoMessageBoxFinishesWithTheButtonClicked()
        {
            var model = new MessageBoxViewModel(new MessageBoxParameters("Save the session?", "Closing", MessageBoxButton.YesNo, MessageBoxImage.Question));
            MessageBoxResult? finished = null;
            model.Finished += (s, e) => finished = e.Data;

            Assert.Null(model.OkCommand);
            Assert.Null(model.CancelCommand);
            model.NoCommand.Execute(null);

            Assert.Equal(MessageBoxResult.No, finished);
            Assert.Equal(MessageBoxResult.No, model.MessageBoxResult);
            // Only the ending is asserted; this test does not fix the text before " - Closing".
            Assert.EndsWith(" - Closing", model.Title);
        }
    }
}
