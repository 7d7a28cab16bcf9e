/*
 * Builds the about-box text once in the constructor from a title, the executing assembly's version
 * and fixed notice lines. It exposes that text through a property whose setter raises no change
 * notification, so later assignments won't refresh bound views.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace MacroToHexConverter.ViewModels
{
    public class AboutViewModel
    {
        private string aboutBoxContent;
        public AboutViewModel()
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Concatenating the Version calls its ToString, which gives dotted parts such as
            // 1.2.0.0.
            aboutBoxContent = "ACE Macro/Hex Converter"
                                  + "\n" + version
                                  + "\nCopyright © 2015 Example Corp."
                                  + "\nAll Rights Reserved."
                                  + "\n"
                                  + "\nThe converter is used to convert an ACE macro(.acemacro) file to a text file(.txt) with just hex values and vice-versa. This tool supports conversion from multiple number systems into hexadecimal format used by ACE.";
        }
        public string AboutBoxContent
        {
            get { return aboutBoxContent; }
            set { aboutBoxContent = value; }
        }
    }
}
