using System.Xml.Linq;
using Xunit;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    public class ControllerSessionTests
    {
        [Fact]
        public void AnOpenedSessionGivesTheHardwareIdEachControllerHad()
        {
            var element = new ControllerSessionElement("controllers", 1, null);

            element.Open(XElement.Parse(@"<Controllers>
  <Controller Name=""SDP-H1"" HardwareID=""A1"" Path=""Root::System.Subsystem_1.SDP-H1"" />
  <Controller Name=""SDP-H1"" HardwareID=""A1"" Path=""Root::System.Subsystem_2.SDP-H1"" />
  <Controller Name=""SDP-B"" HardwareID=""B7"" Path=""Root::System.Subsystem_3.SDP-B"" />
</Controllers>"));

            Assert.Equal("B7", element["Root::System.Subsystem_3.SDP-B"]);
            Assert.Equal("A1", element["Root::System.Subsystem_1.SDP-H1"]);
            // A board can sit in one subsystem only: the second entry of a hardware id is not loaded.
            Assert.Null(element["Root::System.Subsystem_2.SDP-H1"]);
        }
    }
}
