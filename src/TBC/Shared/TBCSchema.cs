/*
 * A whole schema as the pages pass it around in base64 JSON; Lists starts empty, not null.
 */
using System;
using System.Collections.Generic;

namespace TBC.Shared
{
    public class TBCSchema
    {
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public List<SharePointListDefinition> Lists { get; set; } = new List<SharePointListDefinition>();
    }
}
