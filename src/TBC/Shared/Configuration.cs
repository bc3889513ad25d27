namespace TBC.Shared
{
    /// <summary>
    /// The settings that the pages share: the site that Site Chooser picked and the schema to set up.
    /// </summary>
    public class Configuration
    {
        public string CRMSiteId { get; set; }
        public TBCSchema ThisSchema { get; set; } = new TBCSchema();
    }
}
