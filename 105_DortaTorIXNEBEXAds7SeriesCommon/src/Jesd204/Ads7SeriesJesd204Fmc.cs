using DortaTor.Csa;
using INTERFACES = DortaTor.IXNEBEX.Interfaces;

namespace DortaTor.IXNEBEX.Ads7SeriesCommon.Jesd204
{
    /// <summary>
    /// This class is a catch-all for IP  that is implemented by the
    /// FMC_JESD204 component.
    /// </summary>
    public class Ads7SeriesJesd204Fmc
    {
        private Ads7SeriesJesd204Io ads7SeriesIo;
        private IAds7FpgaRegIo jesd204Regs;
        private Ads7FpgaPagedRegIo jesd204PagedRegs;
        private IAds7FpgaMemIo memIoDdr1;
        private IAds7FpgaMemIo memIoDdr2;

        private SignalLocationMapController txSignalLocationMapController;
        private SignalLocationMapController rxSignalLocationMapController;
        private QPllController qpll;
        private CPllController cpll;
        private SerDesController txSerDes;
        private SerDesController rxSerDes;
        private Jesd204ParamsController txJesd204ParamsController;
        private Jesd204ParamsController rxJesd204ParamsController;
        private IJesd204LinkValidator linkValidator;
        private Jesd204ModeController txJesd204ModeController;
        private Jesd204ModeController rxJesd204ModeController;
        private TxJesd204TriggerController txJesd204TriggerController;

        public Ads7SeriesJesd204Fmc(int fmcNum, Ads7SeriesJesd204Io ads7SeriesIo)
        {
            this.FmcNum = fmcNum;
            this.ads7SeriesIo = ads7SeriesIo;
            CreatedEntities();
        }

        #region Properties
        /// <summary>
        /// This controller provides high level API for locking QPLL and CPlL, and
        /// allows you to select which PLL is driving transceivers.
        /// </summary>
        public IPllSubSystemController PllSubSystemController { get; private set; }

        /// <summary>
        /// This is the Tx implementation and provides most the functionality for 
        /// API outlined in INTERFACES.ISubSystemController.
        /// </summary>
        public ISubSystemController TxSubSystemController { get; private set; }

        /// <summary>
        /// This is the Rx implementation and provides most of the functionality
        /// for the API outline in INTERFACES.ISubSystemController.
        /// </summary>
        public ISubSystemController RxSubSystemController { get; private set; }
        public bool EnableSysRefSourcing
        {
            get { return txJesd204ModeController.EnableSysRefSourcing; }
            set { txJesd204ModeController.EnableSysRefSourcing = value; }
        }
        public bool EnableSyncSourcing
        {
            get { return txJesd204ModeController.EnableSyncSourcing; }
            set { txJesd204ModeController.EnableSyncSourcing = value; }
        }

        public INTERFACES.PRBSMode PRBSMode
        {
            get
            {
                var controller = TxSubSystemController as IDownloadController;
                if (controller != null)
                    return controller.PRBSMode;

                return INTERFACES.PRBSMode.PRBS_OFF;
            }
            set
            {
                TxSubSystemController.RunIfType<IDownloadController>(t => t.PRBSMode = value);
            }
        }

        public int FmcNum { get; private set; }
        #endregion

        #region API
        /// <summary>
        /// Call this to bring the JESD204 FMC back to its
        /// default settings.
        /// </summary>
        public void Reset()
        {
            txSignalLocationMapController.Reset();
            rxSignalLocationMapController.Reset();

            // SubClass is set both through the parameters controller and through the mode
            // controller.
            this.TxSubSystemController.Jesd204ParamsController.SubClass = INTERFACES.SubclassMode.SUBCLASS_1;
            
            // Default to subclass 1 such that a load sysref command can be used after startup reset.
            txJesd204ModeController.Subclass = INTERFACES.SubclassMode.SUBCLASS_1;
            txJesd204ModeController.EnableSysRefSourcing = true;

            // FMC 0 plays from DDR1 and captures into DDR2; any other FMC uses the reverse.
            this.TxSubSystemController.DdrSelect = FmcNum == 0 ? 0 : 1;
            this.RxSubSystemController.DdrSelect = FmcNum == 0 ? 1 : 0;
        }

        #endregion

        /// <summary>
        /// Controllers are created here and run 
        /// through ABULA for a subsystem.
        /// </summary>
        private void CreatedEntities()
        {
            // FMC 0 uses the first JESD204 register set; any other number uses the second.
            jesd204Regs = this.FmcNum == 0 ? ads7SeriesIo.Jesd2041Regs : ads7SeriesIo.Jesd2042Regs;
            jesd204PagedRegs = this.FmcNum == 0 ? ads7SeriesIo.Jesd2041PagedRegs: ads7SeriesIo.Jesd2042PagedRegs;
            memIoDdr1 = ads7SeriesIo.Memory1Io;
            memIoDdr2 = ads7SeriesIo.Memory2Io;

            txSignalLocationMapController = new SignalLocationMapController(ControllerDirection.Tx, jesd204Regs);
            rxSignalLocationMapController = new SignalLocationMapController(ControllerDirection.Rx, jesd204Regs);
            qpll = PllControllerFactory.CreateQpllController(ads7SeriesIo.BaseRegs, jesd204Regs);
            cpll = PllControllerFactory.CreateCpllController(ads7SeriesIo.BaseRegs, jesd204Regs);
            PllSubSystemController = new PllSubSystemController(jesd204Regs, qpll, cpll);
            txSerDes = new SerDesController(ControllerDirection.Tx, jesd204Regs);
            rxSerDes = new SerDesController(ControllerDirection.Rx, jesd204Regs);
            txJesd204ParamsController = new Jesd204ParamsController(ControllerDirection.Tx, jesd204Regs);
            rxJesd204ParamsController = new Jesd204ParamsController(ControllerDirection.Rx, jesd204Regs);
            linkValidator = new Jesd204LinkValidator();
            txJesd204ModeController = new Jesd204ModeController(ControllerDirection.Tx, jesd204Regs);
            rxJesd204ModeController = new Jesd204ModeController(ControllerDirection.Rx, jesd204Regs);
            txJesd204TriggerController = new TxJesd204TriggerController(ads7SeriesIo.BaseRegs, jesd204Regs);
            TxSubSystemController = new TxSubSystemController(jesd204Regs, memIoDdr1, memIoDdr2, PllSubSystemController, txSerDes, txJesd204ParamsController,
                                        linkValidator, txSignalLocationMapController, txJesd204ModeController, txJesd204TriggerController);
            RxSubSystemController = new RxSubSystemController(jesd204Regs, memIoDdr1, memIoDdr2, PllSubSystemController, rxSerDes, rxJesd204ParamsController, 
                                        linkValidator, rxSignalLocationMapController, rxJesd204ModeController);
            // Reset runs after every controller has been built, because it reaches the map, mode
            // and subsystem controllers.
            Reset();


        }
    }
}
