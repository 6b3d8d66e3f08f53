using System.Text.RegularExpressions;
using System.Windows.Forms;
using AMDER.Classes;

namespace AMDER
{
    /// <summary>
    /// AMDER's main window: the list of missing-dialogue entries
    /// </summary>
    public class AmderMain : Form
    {
        public const string APP_MUTEX_NAME = "AMDER_AmderMain";
        public const string APP_TITLE = "AMDER";
        public const string APP_AUTHOR = "AMDER";
        public const string SHEET_TITLE = "AMDER";

        /// <summary>
        /// the program's settings, read by ParseEpisodeNr, the .csv import and the reader
        /// </summary>
        public static AmderSettings settings = new AmderSettings();

        /// <summary>
        /// the first run of digits in text, or the last one with LastNumericEpisode on; "" when there is none
        /// </summary>
        /// <param name="text">a file name or a cell's text</param>
        /// <returns>the digits found</returns>
        public static string ParseEpisodeNr(string text)
        {
            MatchCollection numbers = Regex.Matches(text, @"\d+");
            if (numbers.Count == 0)
            {
                return "";
            }
            return numbers[settings.LastNumericEpisode ? numbers.Count - 1 : 0].Value;
        }
    }
}
