/*
 * Holds blocked IP and visitor entries in two lists, created empty by the constructor so neither
 * starts null.
 */
using System.Collections.Generic;

namespace WCClient.Code.Models
{
  public  class BlackList
    {
        public List<IPBlackItem> IPBlackList;
        public List<VisitorBlackItem> VisitorBlackList;
        public BlackList()
        {
            IPBlackList = new List<IPBlackItem>();
            VisitorBlackList = new List<VisitorBlackItem>();
        }
    }
}
