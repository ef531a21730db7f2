/*
 * Carousel page that builds a fresh carousel view for each instance.
 */
using RalsaTix.Support;
using RalsaTix.Views;

namespace RalsaTix.Library.Navigation.Pages
{
    public class CarouselPage : BasePage
    {
        public CarouselPage() {
            CurrentView = new DisciplinesCarouselView();
        }
    }
}
