/*
 * Finds AD9717-family evaluation boards over USB through NI-VISA and builds a control panel for a
 * chosen board. AttachedEvalBoards searches two USB product IDs. Resources with the first ID are
 * matched by part-number text in the resource name. Devices with the second ID are opened and
 * identified by their USB product string. Each board found becomes an EvalBoardRef bound to the
 * pattern-generator device given to the constructor, and GenerateUI later turns such a reference
 * into a panel chosen by its resource name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using DortaTor.IXNEBEX.Interfaces;
using NationalInstruments.VisaNS;
using DortaTor.IXNEBEX.Hardware.IXNEBEX2;

namespace DortaTor.IXNEBEX.EvalBoard.AD9717
{
    public class RevA : IEvalBoardInterface
    {
        /// <summary>
        /// Pattern-generator device placed in every EvalBoardRef this class creates.
        /// </summary>
        IHardwareDevice ixnebex_device;

        public RevA(IHardwareDevice ixnebex_device)
        {
            this.ixnebex_device = ixnebex_device;
        }

        public override String FriendlyName
        {
            get { return "AD9717 Evaluation Board Interface"; }
        }

        public override String[] CompatiblePatternGenerators
        {
            get { return new String[] { "IXNEBEX2" , "IXNEBEX3", "SDPH1" }; }
        }
        
        public override EvalBoardRef[] AttachedEvalBoards
        {
            get
            {
                List<EvalBoardRef> eval_brd = new List<EvalBoardRef> ( );

                //Old Style EVMs --
                String[] visa_resources = new String[ 0 ];

                try
                {
                    // An ArgumentException from this search is swallowed, which leaves the list
                    // empty and moves on to the new-style search.
                    visa_resources = ResourceManager.GetLocalManager ( ).FindResources ( "USB?*::0x0456::0x7024::?*::RAW" );
                    foreach ( String res in visa_resources )
                    {
                        // The checks run in this order and the loop breaks on the first match, so
                        // at most one old-style board is reported.
                        if ( res.Contains ( "::AD9717" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9717" ) ); break; }
                        if ( res.Contains ( "::AD9117" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9117" ) ); break; }
                        if ( res.Contains ( "::AD9716" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9716" ) ); break; }
                        if ( res.Contains ( "::AD9116" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9116" ) ); break; }
                        if ( res.Contains ( "::AD9715" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9715" ) ); break; }
                        if ( res.Contains ( "::AD9115" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9115" ) ); break; }
                        if ( res.Contains ( "::AD9714" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9714" ) ); break; }
                        if ( res.Contains ( "::AD9114" ) ) { eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD9114" ) ); break; }
                        // A resource string lacking "NI-VISA" is skipped, and the scan moves
                        // on to later old-style boards.
                        if ( !res.Contains ( "NI-VISA" ) ) continue;
                    }
                }
                catch ( ArgumentException ) { }

                //New Style EVMs
                try
                {
                    // If this search throws ArgumentException, any old-style board already found
                    // is still returned.
                    visa_resources = ResourceManager.GetLocalManager ( ).FindResources ( "USB?*::0x0456::0x7021::?*::RAW" );
                }
                catch ( ArgumentException ) { return eval_brd.ToArray ( ); }

                foreach ( String res in visa_resources )
                {
                    // Each device is opened without a lock, and the finally block disposes it even
                    // when identification fails.
                    UsbRaw usb_dev = new UsbRaw ( res , AccessModes.NoLock , 500 , true );
                    try
                    {
                        // Standard USB GET_DESCRIPTOR request (type 0x80, request 6, wValue
                        // 0x0100) for the 18-byte device descriptor. Byte 15 of that descriptor is
                        // the product string index used next.
                        Byte[] data = usb_dev.ControlIn ( 0x80 , 0x06 , ( 1 << 8 ) | ( 0 ) , 0 , 18 );
                        // Reads that string descriptor in US English (language 0x0409), up to 255
                        // bytes.
                        Byte[] str = usb_dev.ControlIn ( 0x80 , 0x06 , ( short ) ( 0x300 | data[ 15 ] ) , 0x0409 , 255 );

                        // The first two bytes hold the descriptor length and type. Zeroing them
                        // makes them decode as one null UTF-16 character, which Substring(1) then
                        // drops; for example, bytes {n,3,'D',0,...} give "D...".
                        str[ 0 ] = str[ 1 ] = 0;
                        String desc = Encoding.Unicode.GetString ( str ).Substring ( 1 );

                        // Only a product string starting with this text counts. Any exception
                        // while reading it skips the device without a report.
                        if ( desc.StartsWith ( "DortaTor USB Eval Kit" ) ) eval_brd.Add ( new EvalBoardRef ( ixnebex_device , res , "AD911x/AD971x" ) );
                    }
                    catch ( VisaException ) { }
                    catch ( Exception ) { }
                    finally { usb_dev.Dispose ( ); }
                }
                return eval_brd.ToArray ( );
            }
        }

        public override EvalBoardRef UnconnectedEvalBoard
        {
            // Offline reference with an empty resource name, with the part defaulting to AD9717.
            get { return new EvalBoardRef ( ixnebex_device , "" , "AD9717" ); }
        }

        /// <summary>
        /// Both panels come back with Enabled set to false, so enabling them is left to the caller.
        /// </summary>
        public override IEvalBoardDevice GenerateUI(EvalBoardRef eval_brd , UI.IndividualUnitControl parent_control )
        {
            // Old-style resources carry "NI-VISA" in their name, which selects the legacy panel;
            // all others, including the offline entry with an empty name, get the IXNEBEX2 panel.
            if (eval_brd.resourceName.Contains("NI-VISA"))
            {
                LegacyUserInterface ui = new LegacyUserInterface ( eval_brd.IXNEBEX , eval_brd.resourceName );
                ui.Enabled = false;
                return ui;
            }
            else
            {
                IXNEBEX2UserInterface ui = new IXNEBEX2UserInterface(eval_brd.IXNEBEX, eval_brd.resourceName);
                ui.Enabled = false;
                return ui;
            }
        }
    }
}
