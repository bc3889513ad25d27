using System.Collections.Generic;

namespace TBC.Shared
{
    public class SharePointListDefinition
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string WebUrl { get; set; }
        public int CreateOrder { get; set; }
        public SharePointList List { get; set; }

        /// <summary>
        /// The lists, by DisplayName, that this list's lookup columns point at.
        /// </summary>
        public List<SharePointListDefinition> LookupLinkedLists { get; set; } = new List<SharePointListDefinition>();
    }
}
