using System.Collections.Generic;

namespace AMDER.Classes
{
    // List of episode line from the Amder file
    public class AmderList : List<AmderEntry>
    {
        /// <summary>
        /// Starts empty; rows are written in the order entries are added here.
        /// </summary>
        public AmderList() { }
    }
}
