/*
 * Version info in two shapes: VersionModel has an int version plus a string v, and
 * TempVersionModel uses public fields with a string version.
 */
namespace Tools.Union.Models
{
    public class VersionModel
    {
        public int version { get; set; } = 0;

        public string url { get; set; }

        public string desc { get; set; }

        public string v { get; set; }

        public int upgradeType { get; set; } = 0;
    }

    public class TempVersionModel
    {
        public string version;
        public int upgradeType = 0;
        public string url;
        public string appDesc;
    }
}
