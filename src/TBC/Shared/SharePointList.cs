/*
 * The list settings and columns that a schema records for one SharePoint list.
 */
using System.Collections.Generic;

namespace TBC.Shared
{
    public class SharePointList
    {
        public string Template { get; set; }
        public bool Hidden { get; set; }
        public bool ContentTypesEnabled { get; set; }
        public List<SharePointColumn> Columns { get; set; }
    }
}
