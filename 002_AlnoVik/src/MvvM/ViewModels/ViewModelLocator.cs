/*
 * Exposes view models to bindings through properties that resolve them from MvvmLight's SimpleIoc
 * container. The constructor has to run first: it points the common ServiceLocator at
 * SimpleIoc.Default and registers five view model types. Each getter then asks
 * ServiceLocator.Current for an instance of its type.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// http://galasoft.ch/mvvm
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Setting this provider is what makes ServiceLocator.Current in the getters resolve
            // against SimpleIoc.Default.
            ServiceLocator.SetLocatorProvider(()
                => SimpleIoc.Default);
            // Registering without a key maps each type to itself, and SimpleIoc creates the
            // instance lazily on the first GetInstance.
            SimpleIoc.Default.Register<LoginViewModel>();
            SimpleIoc.Default.Register<SiteInfoViewModel>();
            SimpleIoc.Default.Register<DocumentInfoViewModel>();
            SimpleIoc.Default.Register<AddMiscellaneousViewModel>();
            SimpleIoc.Default.Register<UploadDocumentViewModel>();
        }

        public LoginViewModel Login
        {
            get
            {
                // For an unkeyed call, SimpleIoc returns the same cached instance of a type each
                // time, so repeated bindings share one view model.
                return ServiceLocator.Current.GetInstance<LoginViewModel>();
            }
        }
        public SiteInfoViewModel SiteInfo
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SiteInfoViewModel>();
            }
        }        
        /// <summary>
        /// Work Order Documents 
        /// </summary>
        public DocumentInfoViewModel DocumentInfoVM
        {
            get { return ServiceLocator.Current.GetInstance<DocumentInfoViewModel>(); }
        }
        /// <summary>
        /// Miscellaneous View Model 
        /// </summary>
        public AddMiscellaneousViewModel AddMiscellaneousVM
        {
            get { return ServiceLocator.Current.GetInstance<AddMiscellaneousViewModel>(); }
        }
        /// <summary>
        /// Work Order Milestones 
        /// </summary>
        public MilestonesViewModel WorkOrderMilestones
        {
            get { return ServiceLocator.Current.GetInstance<MilestonesViewModel>(); }
        }
        /// <summary>
        /// Documents Upload 
        /// </summary>
        public UploadDocumentViewModel UploadDocumentVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UploadDocumentViewModel>();
            }
        }
        public AddContingencyViewModel AddContingencyVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AddContingencyViewModel>();                
            }
        }
        
        /// <summary>
        /// The method has no body, so calling it releases no instances from the container.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
