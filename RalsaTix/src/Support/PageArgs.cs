/*
 * Bundles optional values passed when navigating between pages, on top of what BasePageArgs
 * provides.
 */
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Models;

namespace RalsaTix.Support
{
    public class PageArgs : BasePageArgs
    {
        public int Id { get; set; }
        public int InternalId { get; set; }
        public string DisciplineId { get; set; }
        public int DisciplinePositionList { get; set; }
        public bool DisciplinesListChanged { get; set; }
        public BookmarkModel SelectedBookmark { get; set; }
        public bool FromSubscription { get; set; }
        /// <summary>
        /// Filter starts as an empty string rather than null, so readers can use it without a null
        /// check.
        /// </summary>
        public string Filter { get; set; } = string.Empty;

        public PageArgs() { }
    }
}
