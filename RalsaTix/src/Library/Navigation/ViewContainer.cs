/*
 * Singleton holding one instance of each view. PageContainer's pages read these properties in
 * their constructors, so Init must run first, and the pages then share these instances.
 */
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Views;

namespace RalsaTix.Library.Navigation
{
    public class ViewContainer : BaseSingleton<ViewContainer>
    {
        public DisciplinesView Disciplines { get; set; }
        public DisciplinesDetailView DisciplineDetail { get; set; }
        public BookmarksView Bookmarks { get; set; }
        public BookmarkDetailView BookmarkDetail { get; set; }
        public SubscriptionsView Subscriptions { get; set; }
        public ProfileView Profile { get; set; }
        public SettingsView Settings { get; set; }
        public ContactView Contact { get; set; }
        public DisciplinesCarouselView CarouselView { get; set; }
        public AboutView About { get; set; }

        ViewContainer() { }

        /// <summary>
        /// Calling Init again replaces every view, but pages built earlier keep the old instances.
        /// </summary>
        public void Init()
        {
            Contact = new ContactView();
            Disciplines = new DisciplinesView();
            DisciplineDetail = new DisciplinesDetailView(null);
            Bookmarks = new BookmarksView();
            BookmarkDetail = new BookmarkDetailView();
            Subscriptions = new SubscriptionsView();
            Profile = new ProfileView();
            Settings = new SettingsView();
            CarouselView = new DisciplinesCarouselView();
            About = new AboutView();
        }
    }
}
