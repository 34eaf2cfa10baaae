/*
 * Registers services and view models in the MVVM Light SimpleIoc container from a static
 * constructor, then exposes each view model as a property for binding. The static constructor runs
 * before the first property access, so every lookup sees a populated container. Most getters
 * resolve through the CommonServiceLocator, which returns the container's cached instance on each
 * call. RequestAppointment instead builds a new view model on each access.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using mivara.net;
using TelneRix.Helpers;
using TelneRix.Services;
using CommonServiceLocator;
using Xamarin.Forms;


namespace TelneRix.ViewModels
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // Points ServiceLocator.Current at the SimpleIoc container, so the getters below
            // resolve these registrations.
            ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator());

            SimpleIoc.Default.Register<ISqLiteBaseService, SqLiteBaseService>();
			SimpleIoc.Default.Register<IMobileClient, MobileClient>();
			// Factory registration: the platform implementation comes from Xamarin.Forms
			// DependencyService when first resolved, not from the container's constructor
			// injection.
			SimpleIoc.Default.Register<ISqLiteService>(() => DependencyService.Get<ISqLiteService>());

            SimpleIoc.Default.Register<IUserService, UserService>();
            SimpleIoc.Default.Register<IAppointmentRequestService, AppointmentRequestService>();
            SimpleIoc.Default.Register<IEquipmentService, EquipmentService>();
            SimpleIoc.Default.Register<INotificationService, NotificationService>();

            SimpleIoc.Default.Register<IMessenger,Messenger>();
		    SimpleIoc.Default.Register<IInfoService>(() => DependencyService.Get<IInfoService>());

            // Passing true creates the view model immediately at registration instead of on first
            // request.
            SimpleIoc.Default.Register<HomeViewModel>(true);
            SimpleIoc.Default.Register<LoginViewModel>(true);
            SimpleIoc.Default.Register<WorksheetViewModel>(true);
            SimpleIoc.Default.Register<EquipmentNotificationsViewModel>(true);
            // Registered without immediate creation, and the RequestAppointment getter below does
            // not resolve it from the container.
            SimpleIoc.Default.Register<RequestAppointmentViewModel>();
            SimpleIoc.Default.Register<NotificationViewModel>(true);
            SimpleIoc.Default.Register<CleaningInformationViewModel>(true);
            SimpleIoc.Default.Register<OtherServicesViewModel>(true);
        }

        public HomeViewModel Home
        {
            get { return ServiceLocator.Current.GetInstance<HomeViewModel>(); }
        }

        public LoginViewModel Login
        {
            get { return ServiceLocator.Current.GetInstance<LoginViewModel>(); }
        }

        public WorksheetViewModel Worksheet
        {
            get { return ServiceLocator.Current.GetInstance<WorksheetViewModel>(); }
        }

        public EquipmentNotificationsViewModel EquipmentNotifications
        {
            get { return ServiceLocator.Current.GetInstance<EquipmentNotificationsViewModel>(); }
        }

        public RequestAppointmentViewModel RequestAppointment
        {
            get
            {
                // Built on every get, so each binding gets its own view model, while the three
                // services come from the container.
                return new RequestAppointmentViewModel(SimpleIoc.Default.GetInstance<IAppointmentRequestService>(),
                SimpleIoc.Default.GetInstance<IUserService>(), SimpleIoc.Default.GetInstance<IMessenger>());
            }
        }

        public NotificationViewModel Notification
        {
            get { return ServiceLocator.Current.GetInstance<NotificationViewModel>(); }
        }

        public CleaningInformationViewModel CleaningInformation
        {
            get { return ServiceLocator.Current.GetInstance<CleaningInformationViewModel>(); }
        }

        public OtherServicesViewModel OtherServices
       {
            get { return ServiceLocator.Current.GetInstance<OtherServicesViewModel>(); }
        }
    }
}
