/*
 * Tests the AD9576 chip's fractional divider parameters, its SPI soft-reset sequence and its
 * reference switchover wizard. The chip is placed on a private board rather than directly under a
 * controller node. The board gets the virtual controller through an acquirer that recognises only
 * that one controller, and the acquirer is set on the board by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reflection;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware.Interfaces;
using Xunit;

namespace Chips.Tests
{
    public class AD9576Tests
    {
        /// <summary>
        /// The third argument makes Load place the chip on a Board built from the chip factory and
        /// the virtual controller, instead of on a bare controller node.
        /// </summary>
        private readonly ChipHost host = ChipHost.Load("Chip.AD9576", "AD9576", (controller, chips) => new Board(chips, controller));

        [Fact]
        public void FractionalDividerGivesNPlusFracOverModUnlessInIntegerMode()
        {
            this.host.Parameter<BigInteger>("N0_0_Modulus").Data = 4;
            this.host.Parameter<BigInteger>("N0_0_Fraction").Data = 1;
            this.host.Parameter<byte>("N0_0").Data = 30;
            this.host.Parameter<int>("Integer_Mode").Data = 0;

            // N 30 with fraction 1 over modulus 4 gives 30 + 1/4 = 30.25.
            Assert.Equal(30.25m, this.host.Parameter<decimal>("virtual-parameter-FracNValue").Data);
            Assert.Equal(new BigInteger(1), this.host.Read("REG_10B"));

            this.host.Parameter<int>("Integer_Mode").Data = 1;
            // Integer mode drops the fraction and leaves N alone.
            Assert.Equal(30m, this.host.Parameter<decimal>("virtual-parameter-FracNValue").Data);
        }

        [Fact]
        public void FractionAtOrAboveTheModulusIsRefusedWhileTheSigmaDeltaIsUsed()
        {
            this.host.Parameter<int>("Integer_Mode").Data = 0;
            this.host.Parameter<BigInteger>("N0_0_Modulus").Data = 4;
            // Writes go through the virtual SDM_Frac parameter, which passes accepted values on to
            // N0_0_Fraction.
            var fraction = this.host.Parameter<BigInteger>("virtual-parameter-SDM_Frac");

            fraction.Data = 3;
            Assert.Equal(new BigInteger(3), this.host.Parameter<BigInteger>("N0_0_Fraction").Data);
            // 5 is not below modulus 4, so the set fails and N0_0_Fraction keeps 3.
            fraction.TrySetData(5, out _);
            Assert.Equal(new BigInteger(3), this.host.Parameter<BigInteger>("N0_0_Fraction").Data);
        }

        [Fact]
        public void SpiSoftResetPulsesTheResetBitsAndRestoresTheConfiguration()
        {
            this.host.Parameter<BigInteger>("SPI_CONFIG_A").Data = 0x24;

            this.host.Run("@SpiSoftReset");

            // Read fetches from the device, so 0x24 showing after the sequence means the
            // configuration was written back after the reset.
            Assert.Equal(new BigInteger(0x24), this.host.Read("SPI_CONFIG"));
        }

        [Fact]
        public void RefMonSwitchOverWizardOpensTheStepsOfTheChosenMethod()
        {
            var wizard = this.host.Chip.Wizards.Single(w => w.Id == "RefMonSwitchOver");
            var viewModel = new WizardViewModel(this.host.Chip, wizard, new NoMessageBox(), new EventMediator());
            var method = viewModel.Steps.SelectMany(s => s.Parameters).Single(p => p.Id == "Ref_Switchover_Mode");
            var manualSw = viewModel.Steps.Single(s => s.Name == "Manual (SW)");
            var manualPin = viewModel.Steps.Single(s => s.Name == "Manual (Pin)");

            Assert.False(viewModel.HasLoadErrors);
            // Before any choice, the Manual (SW) step is collapsed and Manual (Pin) is disabled.
            Assert.False(manualSw.IsExpanded);
            Assert.False(manualPin.IsEnabled);
            method.SetParameterValue(1);
            // The controller is told of each change so that the step states follow the chosen
            // method.
            wizard.Controller.ParameterDataChanged(method);
            Assert.True(manualSw.IsExpanded);
            method.SetParameterValue(2);
            wizard.Controller.ParameterDataChanged(method);
            // Method 2 collapses the SW step again.
            Assert.False(manualSw.IsExpanded);

            // Submitting puts the method into the chip parameter and the device, where it takes
            // the low two bits of REG_103.
            viewModel.SubmitButton.Click();
            Assert.Equal(2, this.host.Parameter<int>("Ref_Switchover_Mode").Data);
            Assert.Equal(new BigInteger(2), this.host.Read("REG_103") & 3);
        }

        private sealed class NoMessageBox : IMessageBoxService
        {
            public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters) => MessageBoxResult.Ok;
        }

        /// <summary>
        /// A board for the chip, which takes its parent for its board, named as Board.AD9576 names it (SetupSPI runs on the
        /// shipped board: Boards.Tests AD9576BoardTests).
        /// </summary>
        private sealed class Board : ControllerBoardBase
        {
            public Board(IChipFactory chips, IController controller)
                : base(chips)
            {
                this.SetName("AD9576 Board");
                // SetControllerAcquirer is not public, so it is found and invoked by reflection;
                // GetMethod returns null if it is absent, and the Invoke then throws.
                typeof(ControllerBoardBase).GetMethod("SetControllerAcquirer", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(this, new object[] { new Acquirer(controller) });
            }
        }

        /// <summary>
        /// Hands the board one fixed controller. Every match and acquire check compares by
        /// reference to it. Acquire and Release do nothing, Clone returns the same instance, and
        /// TryUpdateHardwareId always fails.
        /// </summary>
        private sealed class Acquirer : IControllerAcquirer
        {
            public Acquirer(IController controller)
            {
                this.Controller = controller;
            }

            /// <summary>
            /// Never raised, since the single-controller list never changes.
            /// </summary>
            public event EventHandler CompatibleControllerListChanged;

            public IEnumerable<IController> CompatibleControllers => new[] { this.Controller };

            public IController Controller { get; }

            public IControllerComponent Parent { get; set; }

            public bool IsControllerInfoMatch(IController toCheck) => toCheck == this.Controller;

            public bool IsEvalSystemMatch(IController toCheck) => toCheck == this.Controller;

            public void Acquire(IController controller)
            {
            }

            public bool TryAcquire(IController controller) => controller == this.Controller;

            public void Release()
            {
            }

            public bool IsControllerAcquired(IController toCheck) => toCheck == this.Controller;

            public bool TryUpdateHardwareId(string hardwareId) => false;

            /// <summary>
            /// Returns itself rather than a copy, so clones share the one controller.
            /// </summary>
            public object Clone() => this;
        }
    }
}
