/*
 * Builds a list-view settings file of evaluation board installers from up to two local folders and
 * an FTP site. Go searches the common folder, then the local folder, then the FTP root and an
 * optional subfolder, with each search adding items to the shared updatesFound list. PruneList
 * then keeps the newest local and newest online installer per part number and decides which ones
 * start checked. WriteFile sorts the survivors by part number and writes one section per item.
 * Search failures are swallowed, so a missing folder or unreachable server still yields a file,
 * possibly with no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;

namespace EvalBoardINIbuilder
{
    class Program
    {

        //*********************************************************************************
        //
        //  MAIN
        //
        //*********************************************************************************
        static int Main(string[] args)
        {
            main_code main = new main_code();
            return main.Go(args);
        }
        
    }


    /// <summary>
    /// Holds the state shared by the search, prune and write steps, so Go must call them in that
    /// order on one instance.
    /// </summary>
    class main_code
    {
        List<UpdateItem> updatesFound = new List<UpdateItem>();
        /// <summary>
        /// Distinct part numbers, filled by PruneList from updatesFound.
        /// </summary>
        List<String> uniqueProducts = new List<string>();
        
        /// <summary>
        /// Arguments are local folder, common folder, output path, URL and an optional FTP
        /// subfolder. The first four must be present, since indexing them is outside any try; an
        /// empty string skips that source. Returns 0 when the file is written, and 1 if pruning or
        /// writing throws.
        /// </summary>
        public int Go(string[] args)
        {
            string localpath = args[0];
            string commonpath = args[1];
            string path = args[2];
            string url = args[3];
            string dir = "";

            try
            {
                // A missing fifth argument throws here and leaves dir empty, so only the FTP root
                // is searched.
                dir = args[4];
            }
            catch (Exception)
            {
            }

            //
            //  First, look for all files in the common update directory
            //
            try
            {
                // The common folder is searched before the local one, so its items come first in
                // updatesFound; on equal versions PruneList keeps the earlier item.
                if( commonpath != "" )
                    SearchDirectory(commonpath);
            }
            catch (Exception)
            {
            }


            //
            //  Next, look for all files in the local update directory
            //
            try
            {
                if( localpath != "" )
                    SearchDirectory(localpath);
            }
            catch (Exception)
            {
            }

            //
            //  Next, search the internet for latest file
            //
            try
            {
                if (url != "")
                    SearchOnline(url);
                // The root listing and the subfolder listing are both read, so items from each are
                // added and compete in PruneList.
                if (url != "" && dir != "")
                    SearchOnline(url, dir);
            }
            catch (Exception)
            {
            }

		    try
		    {
			    PruneList();
			
			    WriteFile(path);
			    return 0;
		    }
		    catch (Exception)
		    {
			    return 1;
		    }
	    }

        //*********************************************************************************
        //
        //  This function checks for all standalone install programs in a directory
        //  and adds them to a list of things to install.
        //
        //*********************************************************************************
        private void SearchDirectory(string path)
        {
            // GetFiles is not recursive, so only files directly in this folder are considered.
            DirectoryInfo updatedir = new DirectoryInfo(path);
            FileInfo[] updateFiles = updatedir.GetFiles();

            foreach (FileInfo updateFile in updateFiles)
            {
                // A name that fails to parse throws inside this try and only that file is skipped.
                try
                {
                    //
                    //  Skip the file if it isn't an HSDAC Installer.
                    //
                    if (updateFile.Name.Length > 12 && updateFile.Name.Substring(0, 12) == "HSDACUpdate_")
                    {
                        Boolean isPreRelease = false;

                        //
                        //  Parse out the file name
                        //
                        String temp = updateFile.Name.Substring(12);
                        int underscoreIndex = temp.IndexOf('_');

                        String version;
                        version = temp.Substring(underscoreIndex + 1);
                        if (version.Contains("PRE-RELEASE"))
                        {
                            isPreRelease = true;
                        }

                        if (version.Contains("_"))
                        {
                            version = version.Substring(0, version.IndexOf('_'));
                        }
                        else
                        {
                            version = version.Substring(0, version.Length-4);
                        }

                        temp = temp.Substring(0, underscoreIndex);

                        //
                        //  Add this install item to the list
                        //
                        UpdateItem item = new UpdateItem();
                        item.EvalBoardPartNumber = temp;
                        item.Version = new QuadVersion(version);
                        item.DeliveryMethod = UpdateItem.eDeliveryMethod.Local; 
                        if( isPreRelease )
                            item.DisplayName = temp + " (Pre-Release Version " + version + " - Local)";
                        else
                            item.DisplayName = temp + " (Version " + version + " - Local)";
                        item.Path = updateFile.FullName;
                        item.CommandLineArguments = "/nolicense";
                        // Local installers start checked; PruneList may later uncheck one when a
                        // newer online copy exists.
                        item.Checked = true;

                        updatesFound.Add(item);
                    }
                }
                catch( Exception )
                {
                    //
                    //  If the folder had issues with permissions or the initiall setup, just
                    //  ignore that file.
                    //
                }

            }
        }

        //*********************************************************************************
        //
        //  Same as that other version of the function, but without a folder name.
        //
        //*********************************************************************************
        private void SearchOnline(String url)
        {
            SearchOnline(url, "");
        }

        //*********************************************************************************
        //
        //  This function checks for all standalone install programs on an FTP site
        //  and adds them to a list of things to install.
        //
        //*********************************************************************************
        private void SearchOnline(String url, String directory)
        {
            // Only the FTP scheme is handled; any other scheme adds nothing.
            Uri uri;
            
            //
            //  If there was a sub directory specified, different then look in a different location.
            //
            if (directory != "")
            {
                uri = new Uri(url + "/" + directory);
            }
            else
            {
                uri = new Uri(url);
            }

            //
            //  There are two different things we may find.  One is simply a folder full of Evaluation
            //  board stuff.  The other is a folder with everything organized into subfolders.
            //  We receive a directory listing in both cases.
            //
            if (uri.Scheme == Uri.UriSchemeFtp)
            {
                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(uri);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                // Logs in with fixed anonymous-style credentials and requests a detailed listing,
                // one entry per CRLF-separated line.
                request.Credentials = new NetworkCredential("anonymous", "installer.support@vendor.example");

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                try
                {
                Stream responseStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(responseStream);
                String names = reader.ReadToEnd();
                //
                //  Split the data into an array
                //
                string[] lines = names.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string line in lines)
                {
                    try
                    {
                    // Tokens are split on spaces and tabs; only token 0 (type flag) and token 8
                    // (file name) are used. A line with fewer than nine tokens throws and is
                    // skipped by the catch below.
                    string[] entries = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                    string directory_indicator = entries[0];
                    string file_size = entries[2];
                    string month = entries[3];
                    string day = entries[4];
                    string year = entries[5];
                    string hour = entries[6];
                    string minute = entries[7];
                    string full_filename = entries[8];

                    //
                    //  Sub folders are searched on their own (the dir argument), not as files.
                    //
                    if (directory_indicator.StartsWith("d"))
                        continue;

                    // No prefix check is made here: the first 12 characters are dropped, and names
                    // too short or lacking an underscore throw and are skipped. The version is the
                    // text after the first underscore minus its last four characters, so a
                    // trailing suffix such as a pre-release tag is not removed as it is for local
                    // files.
                    String filename = full_filename.Substring(12);
                    int underscoreIndex = filename.IndexOf('_');

                    String version;
                    version = filename.Substring(underscoreIndex + 1);
                    filename = filename.Substring(0, underscoreIndex);
                    version = version.Substring(0, version.Length-4);
                    

                    //
                    //  Add this install item to the list
                    //
                    UpdateItem item = new UpdateItem();
                    item.EvalBoardPartNumber = filename;
                    item.Version = new QuadVersion(version);
                    item.DeliveryMethod = UpdateItem.eDeliveryMethod.Online;
                    item.DisplayName = filename + " (Version " + version + " - Online)";
                    // The download path is the listed folder URI plus the file name, so subfolder
                    // items point into the subfolder.
                    item.Path = uri.ToString() + "/" + full_filename;
                    item.CommandLineArguments = "/nolicense";
                    // Online items start unchecked; PruneList checks the one chosen for each part
                    // number.
                    item.Checked = false;

                    updatesFound.Add(item);
                    }
                    catch (Exception)
                    {
                        //
                        //  If the entry isn't an update installer, just ignore it.
                        //
                    }
                }

                reader.Close();
                }
                finally
                {
                    response.Close();
                }


            }



        }

        private void PruneList()
        {
            //
            //  Step 1: Find all unique EvalBoardPartNumbers in the items
            //
            bool isInList;
            // isInList stays true only when no existing entry matches, so true means the part
            // number is new and gets added.
            foreach (var item in updatesFound)
            {
                isInList = true;
                foreach (var unique in uniqueProducts)
                {
                    if (unique == item.EvalBoardPartNumber)
                        isInList = false;
                }
                if (isInList)
                    uniqueProducts.Add(item.EvalBoardPartNumber);
            }


            //
            //  Step 2: For each unique eval board, determine the following:
            //          A) Latest Version of Online Update
            //          B) Latest Version of Local Update
            //          
            //          These can either be Missing, Older, Equal, or Newer
            //          Then determine how to prune the list
            //
            List<UpdateItem> itemsToRemove = new List<UpdateItem>();

            // For each part number, one pass tracks the highest local and highest online version
            // and queues every other item of the same delivery method for removal.
            foreach (var unique in uniqueProducts)
            {
                UpdateItem latestLocal = null;
                UpdateItem latestOnline = null;

                foreach (var item in updatesFound)
                {
                    if (item.EvalBoardPartNumber == unique)
                    {
                        //
                        //  Compare the versions of the Local vs the Online versions
                        //

                        //
                        //  Local Version
                        //
                        if (item.DeliveryMethod == UpdateItem.eDeliveryMethod.Local)
                        {
                            if (latestLocal == null)
                            {
                                latestLocal = item;
                            }
                            else
                            {
                                // The comparison is strict, so on equal versions the item met
                                // first is kept and the later one removed.
                                if (item.Version > latestLocal.Version)
                                {
                                    itemsToRemove.Add(latestLocal);
                                    latestLocal = item;
                                }
                                else
                                {
                                    itemsToRemove.Add(item);
                                }
                            }
                        }

                        //
                        //  Online version
                        //
                        else if (item.DeliveryMethod == UpdateItem.eDeliveryMethod.Online)
                        {
                            if (latestOnline == null)
                            {
                                latestOnline = item;
                            }
                            else
                            {
                                if (item.Version > latestOnline.Version)
                                {
                                    itemsToRemove.Add(latestOnline);
                                    latestOnline = item;
                                }
                                else
                                {
                                    itemsToRemove.Add(item);
                                }
                            }

                        }
                    }
                }



                //
                //  Clean up the obsolute versions of the same file
                //
                foreach (var item in itemsToRemove)
                {
                    updatesFound.Remove(item);
                }

                // With both present: if local is at least as new, the online item is dropped and
                // the local stays checked; if online is newer, both stay listed, with only online
                // checked. Example: local 1.2 and online 1.3 give online checked and local
                // unchecked. With only a local item it stays as set by SearchDirectory.
                if (latestOnline != null && latestLocal != null)
                {
                    //
                    //  Case where the versions are equal, prefer the local version.
                    //
                    if (latestLocal.Version >= latestOnline.Version)
                    {
                        updatesFound.Remove(latestOnline);
                    }
                    else if (latestOnline.Version > latestLocal.Version)
                    {
                        latestOnline.Checked = true;
                        latestLocal.Checked = false;
                    }

                }
                else if (latestOnline != null)
                {
                    // With no local copy, the newest online installer is preselected.
                    latestOnline.Checked = true;
                }
            }
            
        }

        private void WriteFile(string path)
        {
            // StreamWriter with a path overwrites any existing file.
            StreamWriter file = new StreamWriter(path);

            // Sort uses UpdateItem.CompareTo, ordering by part number only; List.Sort is not
            // stable, so two items with the same part number may appear in either order.
            updatesFound.Sort();

            file.WriteLine("[Settings]");
            file.WriteLine("Type=ListView");
            file.WriteLine("Caption=Evaluation Boards");
            file.WriteLine("HeadingText=Select which Evaluation Board software should be installed.");
            file.WriteLine("GroupText=Evaluation Boards");
            file.WriteLine("CheckBoxes=1");
            file.WriteLine("ColumnHeader=0");
            file.WriteLine("NoItemSelection=1");
            file.WriteLine("");

            // Item sections are numbered from 1 in sorted order.
            int i=1;
            foreach (UpdateItem item in updatesFound)
            {
                file.WriteLine("[Item " + i.ToString() + "]");
                file.WriteLine("Text=" + item.DisplayName);
                file.WriteLine("Path=" + item.Path);
                file.WriteLine("Arguments=" + item.CommandLineArguments);
                if (item.Checked)
                {
                    file.WriteLine("Checked=1");
                }
                else
                {
                    file.WriteLine("Checked=0");
                }
                // The enum is written by name, giving "Local" or "Online".
                file.WriteLine("Location=" + item.DeliveryMethod);
                file.WriteLine("");
                
                i++;
            }
            file.Close();
        }

    }

    /// <summary>
    /// One installer entry; Sort relies on IComparable to group entries by part number.
    /// </summary>
    class UpdateItem : IComparable
    {
        public String EvalBoardPartNumber;
        public QuadVersion Version;
        public enum eDeliveryMethod
        {
            Local,
            Online
        };
        public eDeliveryMethod DeliveryMethod;
        public String DisplayName;
        public String Path;
        public String CommandLineArguments;
        public bool Checked;

        /// <summary>
        /// Throws if obj is not an UpdateItem, or if this part number is null.
        /// </summary>
        public int CompareTo(Object obj)
        {
            return this.EvalBoardPartNumber.CompareTo(((UpdateItem)obj).EvalBoardPartNumber);
        }
    }


}
