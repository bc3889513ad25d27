/*
 * Pairs a view name with an array of attribute strings.
 */
namespace TBC.Shared
{
    public class View
    {
        public string Name { get; set; }
        public string[] Attributes { get; set; }
    }
}
