using System;
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.App.Installers;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips.Standard;
using DortaTor.Csa.Events;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.ThreadSafe;
using Xunit;

namespace Boards.Tests
{
    public class HsdacControllerTests
    {
        // The HSDAC installer registers its finder and handlers when the Evaluation Board Service driver is installed
        // (its stand-in, put where the installer looks: Mono's Program Files folder is empty, so the path names a file
        // of the current folder, backslashes and all; Mono maps no backslash of a relative path when it looks, but does
        // when it writes, hence cp). The stand-in reports the board of the appSetting AttachedEvalBoard (app.config) on
        // the HSDAC evaluation board's USB id, so the finder's HsdacEvbController is the AD9129 board's; the board,
        // acquiring it, writes its chip's register over the controller's SPI handler and reads it back.
        [Fact]
        public void AnHsdacBoardWritesItsChipsRegisterThroughItsController()
        {
            const string driver = @"DortaTor\Evaluation Board Service\DortaTor.IXNEBEX.EvaluationBoards.dll";
            System.Diagnostics.Process.Start("cp", $"\"{typeof(DortaTor.IXNEBEX.EvaluationBoards.Client).Assembly.Location}\" '{driver}'").WaitForExit();
            try
            {
                var host = BoardHost.Load("Board.CsaControllers", "Chip.AD9129", "Board.AD9129");
                host.Container.Install(new HsdacHardwareInstaller());
                using (host.Container)
                {
                    SessionHost.OpenNewSession(host.Container);
                    var manager = host.Container.Resolve<ControllerManager>();
                    manager.RefreshControllerList();
                    Assert.Equal("AD9129", manager.ControllerList.Single().ControllerComponentInfo.ComponentId);

                    var board = (ControllerBoardBase)((BoardLoader)host.Repository.GetComponent("AD9129")).Load(new AccessProvider(AccessLevel.WriteRead));
                    new EvalSubsystem(new EventMediator()).AddComponent(board);
                    board.Acquirer.Acquire(manager.ControllerList.Single());
                    var chip = board.Children.OfType<StandardMemoryChip>().Single();
                    var register = chip.MemoryMap.RegisterMaps.SelectMany(m => m.Registers).Single(r => r.UniqueId == "reg_fsc_lsb");
                    var map = chip.MemoryMap.RegisterMaps.Single(m => m.Registers.Contains(register)).MapController;

                    register.Data = 0x5A;
                    map.WriteRegister(register);
                    map.ReadRegister(register, true);
                    Assert.Equal(new BigInteger(0x5A), register.Data);
                }
            }
            finally
            {
                File.Delete(driver);
            }
        }
    }
}
