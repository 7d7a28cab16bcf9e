/*
 * Checks ConfigurationSettingViewModel, where text that cannot convert to the validator's int type
 * sets HasError and a collection setting built with a null third argument still yields a view
 * model.
 */
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class ConfigurationSettingViewModelTests
    {
        [Fact]
        public void TextThatIsNoNumberIsAConversionError()
        {
            var setting = new ConfigurationSetting("Port", "80").SetUnserializedProperties(Widgets.TextBox, new EmptyValidator<int>());
            var viewModel = ConfigurationSettingViewModel.CreateViewModel(setting);

            // Assigning the text runs the conversion, and 'eighty' has no int form.
            viewModel.ParameterValue = "eighty";

            Assert.True(viewModel.HasError);
        }

        [Fact]
        public void EmptyCollectionWithoutAddRowFunctionOpens()
        {
            // The collection starts with no rows.
            var setting = new ConfigurationSetting("Feeds").SetCollectionInformation(false, true, null);

            var viewModel = setting.CreateViewModel();

            Assert.Equal(0, viewModel.SettingItemCollectionCount);
        }
    }
}
