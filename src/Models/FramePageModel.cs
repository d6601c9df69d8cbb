/*
 * Pairs a string key with an untyped page object.
 */
namespace Tools.Union.Models
{
    public class FramePageModel
    {
        public string key { get; set; }

        public object page { get; set; }
    }
}
