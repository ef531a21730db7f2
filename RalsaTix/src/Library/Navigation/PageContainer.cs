/*
 * Singleton registry of the navigable pages. Init builds one shared instance per page, and
 * SetDelegate then hands each of them the navigation host, so it must follow Init. The pages take
 * their views from ViewContainer at construction time.
 */
using SilentiumApps.Xamarin.Base.Base;
using System;
using RalsaTix.Library.Navigation.Pages;

namespace RalsaTix.Library.Navigation
{
    public class PageContainer : BaseSingleton<PageContainer>
    {

        /// <summary>
        /// Kept so each new carousel page gets the host.
        /// </summary>
        private INavigation Delegate;

        public AboutPage About { get; set; }
        public DisciplinesPage Disciplines { get; set; }
        public DisciplineDetailPage DisciplineDetail { get; set; }
        public BookmarksPage Bookmarks { get; set; }
        public BookmarkDetailPage BookmarkDetail { get; set; }
        public SubscriptionsPage Subscriptions { get; set; }
        public ProfilePage Profile { get; set; }
        public SettingsPage Settings { get; set; }
        public ContactPage Contact { get; set; }
        /// <summary>
        /// Each read builds a new CarouselPage with the stored delegate, so two reads return
        /// different instances that share no back link or view state.
        /// </summary>
        public CarouselPage Carousel { get { CarouselPage c = new CarouselPage(); c.SetDelegate(Delegate); return c; } }

        PageContainer() { }

        /// <summary>
        /// Replaces every page, dropping its From and Args.
        /// </summary>
        public void Init()
        {
            About = new AboutPage();
            Contact = new ContactPage();
            Disciplines = new DisciplinesPage();
            DisciplineDetail = new DisciplineDetailPage();
            Bookmarks = new BookmarksPage();
            BookmarkDetail = new BookmarkDetailPage();
            Subscriptions = new SubscriptionsPage();
            Profile = new ProfilePage();
            Settings = new SettingsPage();
        }

        public void SetDelegate(INavigation _delegate)
        {
            Delegate = _delegate;
            About.SetDelegate(_delegate);
            BookmarkDetail.SetDelegate(_delegate);
            Contact.SetDelegate(_delegate);
            Disciplines.SetDelegate(_delegate);
            DisciplineDetail.SetDelegate(_delegate);
            Bookmarks.SetDelegate(_delegate);
            Subscriptions.SetDelegate(_delegate);
            Profile.SetDelegate(_delegate);
            Settings.SetDelegate(_delegate);
            Carousel.SetDelegate(_delegate);
        }
    }
}
