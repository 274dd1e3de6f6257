/*
 * Groups a list of custom items with a list of custom tag items, with no other logic.
 */
using System.Collections.Generic;

namespace WCClient.Code.Models
{
    public class CRMContent
    {
        public List<CustomItem> CustomList;
        public List<CustomTagItem> CustomTagList;

        /// <summary>
        /// Starts both lists empty, so they begin non-null.
        /// </summary>
        public CRMContent()
        {
            this.CustomTagList = new List<CustomTagItem>();
            this.CustomList = new List<CustomItem>();
        }
    }
}
