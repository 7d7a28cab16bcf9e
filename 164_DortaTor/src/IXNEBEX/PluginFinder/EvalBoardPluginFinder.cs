using System;
using System.Collections.Generic;
using Microsoft.Win32;
using DortaTor.IXNEBEX.Interfaces;
using System.Windows.Forms;

namespace DortaTor.IXNEBEX.PluginFinder
{
    /// <summary>
    /// Finds evaluation board plugins in the installed IXNEBEX folder and creates one instance per
    /// matching type, passing the device to its constructor.
    /// </summary>
    public class EvalBoardPluginFinder : IFindEvalBoardPlugins
    {
        #region IFindEvalBoardPlugins Members

        public string DisplayName
        {
            get
            {
                return "FindEvalBoardPlugins";
            }
        }

        public IEvalBoardInterface[] FindPlugins( IHardwareDevice ixnebex_device )
        {
            return FindPluginsFiltered( ixnebex_device, "*" );
        }

        public IEvalBoardInterface[] FindPluginsFiltered( IHardwareDevice ixnebex_device, string filter )
        {
            try
            {
                List<IEvalBoardInterface> found_interfaces = new List<IEvalBoardInterface>();
                //find the IXNEBEX folder
                string path = (string)Registry.GetValue( "HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\IXNEBEX\\", "Path", "" );
                //find all eval board plugin files
                string[] files = System.IO.Directory.GetFiles( path, "DortaTor.IXNEBEX.EvalBoard." + filter + ".dll" );

                for( int i = 0; i < files.Length; i++ )
                {
                    try
                    {
                        //load the assembly
                        System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();
                        // Loading by CodeBase loads the file from its full path in the IXNEBEX folder.
                        assemblyName.CodeBase = files[i];
                        System.Reflection.Assembly assemblyToLoad = System.Reflection.Assembly.Load( assemblyName );

                        if( assemblyToLoad != null )
                        {
                            Type[] exported_types = assemblyToLoad.GetExportedTypes();
                            foreach( Type type in exported_types )
                            {
                                try
                                {
                                    // Only types that implement IEvalBoardInterface are taken, and
                                    // each needs a constructor accepting the IHardwareDevice. Types
                                    // that fail to construct are skipped so one bad type does not
                                    // stop the rest.
                                    if( typeof( IEvalBoardInterface ).IsAssignableFrom( type ) )
                                        found_interfaces.Add( (IEvalBoardInterface)Activator.CreateInstance( type, new object[] { ixnebex_device } ) );
                                }
                                catch( MissingMethodException ) { }
                                catch( Exception ) { }

                            }
                        }


                    }
                    catch( System.IO.FileLoadException fle )
                    {
                        MessageBox.Show( "Could not load Evaluation Board plugin " + files[i] + ". Please visit the IXNEBEX Web Site at http://www.ixnebex-vendor.example/ixnebex for an updated version of this plugin.\n\nFailed to load " + fle.FileName, "Load Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                    }
                    catch( Exception )
                    {
                    }
                }

                return found_interfaces.ToArray();
            }
            catch( Exception ex )
            {
                // Only failures outside the per-file handling reach here, such as the folder
                // lookup or listing.
                throw new System.Exception( "FindHardwarePlugins Failed", ex );
            }
        }

        #endregion

    }

}
