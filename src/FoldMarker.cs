/*
 * One fold region: its start and end line and column, and whether it is shown folded.
 */
namespace Oblanex.PluginForJS.Addin
{
    public class FoldMarker
    {
        public int StartLine { get; set; }
        public int StartColumn { get; set; }
        public int EndLine { get; set; }
        public int EndColumn { get; set; }
        public bool IsFolded { get; set; }
    }
}
