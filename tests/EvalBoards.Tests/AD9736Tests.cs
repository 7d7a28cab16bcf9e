/*
 * Registers an SDPH1 unit, shows its panel, refreshes the board list with two USB device paths,
 * then checks that the AD9736 plug-in's entry reads AD9735 and generates a UserInterface control.
 */
using System.Linq;
using System.Windows.Forms;
using DortaTor.IXNEBEX.Interfaces;
using Xunit;

namespace EvalBoards.Tests
{
    /// <summary>AD9736 (020): the SDP-H1 panel lists the board that its plug-in detects on USB, under the part it names.</summary>
    public class AD9736Tests : System.IDisposable
    {
        private readonly Units units = new Units();

        public void Dispose()
        {
            units.Dispose();
        }

        [Fact]
        public void TheBoardDetectedOnUsbIsListedAndShownUnderItsPart()
        {
            IControllerDevice device = units.Register("SDPH1", "SDPH1 1.5.0.0 2016-03-01");
            using (var window = new Form())
            {
                var panel = Units.ShowPanel(device, window);
                // These paths are passed as the attached devices, in place of a connect event.
                panel.RefreshEvalBoards(new[] { @"\\?\usb#vid_0456&pid_7024#AD9735-EBZ", @"\\?\usb#vid_0456&pid_b100#AD9734" });
                var list = Units.Find<ComboBox>(panel, "comboBox_evalBoard");
                // Single fails unless exactly one list entry belongs to a plug-in class named
                // AD9736.
                var item = list.Items.Cast<EvalBoardComboBoxItem>().Single(i => i.Interface.GetType().Name == "AD9736");
                Assert.Equal("AD9735", item.ToString());
                Assert.Equal("UserInterface", item.Interface.GenerateUI(item.Device, panel).GetType().Name);
            }
        }
    }
}
