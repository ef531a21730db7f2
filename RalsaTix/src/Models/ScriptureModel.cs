/*
 * A plain holder for a scripture id, title and text; its only constructor is empty, so callers
 * fill it in.
 */
using Newtonsoft.Json.Linq;

namespace RalsaTix.Models
{
    public class ScriptureModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public ScriptureModel()
        {
        }
    }
}
