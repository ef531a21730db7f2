using System;
using System.Collections.Generic;
using System.Linq;
using RalsaTix.Library.Managers;
using RalsaTix.Library.Navigation;
using RalsaTix.Models;
using RalsaTix.Resources;
using RalsaTix.Support;
using RalsaTix.Views;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using Xamarin.Forms;

namespace RalsaTix.ViewModels.Views
{
    /// <summary>
    /// Pages through the disciplines one detail view at a time, starting at the one the user chose.
    /// </summary>
    public class DisciplinesCarouselViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }

        public DisciplinesCarouselViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        public string TitlePage { get; set; }

        public List<View> DisciplineViewList
        {
            get => GetValue<List<View>>();
            set => SetValue(value);
        }

        public int CarouselPosition
        {
            get => GetValue<int>();
            set => SetValue(value);
        }

        public bool EmptyData
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        /// <summary>
        /// With args, the carousel shows the list the user opened it from (filtered by its search);
        /// without, as at start, the first page of disciplines.
        /// </summary>
        public async void Load(BasePageArgs args = null)
        {
            TitlePage = Resources["discipline_list_daily_discipline"];
            var pageArgs = args as PageArgs;
            IsLoading = true;
            EmptyData = false;
            try
            {
                List<DisciplineModel> disciplines;
                if (pageArgs != null)
                {
                    var disciplinesViewModel = (DisciplinesViewModel)BaseSingleton<ViewContainer>.Instance.Disciplines.BindingContext;
                    disciplines = disciplinesViewModel.DisciplineList?.ToList();
                }
                else
                {
                    disciplines = await BaseSingleton<DataManager>.Instance.GetDisciplines(1);
                }

                if (disciplines != null && disciplines.Count > 0)
                {
                    // The position goes first: the carousel's position command then finds no
                    // list, and only LoadDetail below loads the detail.
                    CarouselPosition = pageArgs?.DisciplinePositionList ?? 0;
                    DisciplineViewList = disciplines.Select(d => (View)new DisciplinesDetailView(d)).ToList();
                    LoadDetail(CarouselPosition);
                }
            }
            catch (ServerException ex)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            IsLoading = false;
            EmptyData = DisciplineViewList == null || DisciplineViewList.Count == 0;
        }

        public void OnBackAction()
        {
        }

        public void OnNotificationReceived()
        {
        }

        public void OnResume()
        {
        }

        public void Refresh(BasePageArgs args = null)
        {
        }

        /// <summary>
        /// The carousel passes the new position as a boxed int.
        /// </summary>
        [CommandViewModel]
        public void OnChangePage(object state)
        {
            LoadDetail((int)state);
        }

        void LoadDetail(int position)
        {
            if (DisciplineViewList != null && position >= 0 && position < DisciplineViewList.Count)
            {
                ((IViewModel)DisciplineViewList[position].BindingContext).Load();
            }
        }
    }
}
