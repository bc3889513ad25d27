using Microsoft.Graph;

namespace TBC.Shared
{
    public class SharePointColumn
    {
        public string Name { get; set; }

        /// <summary>
        /// What the Process...Column helper took from the site's column: its name, display name
        /// and type facet.
        /// </summary>
        public ColumnDefinition Definition { get; set; }

        public ColumnDefinition GetColumnDefinition() => Definition;
    }
}
