/*
 * Sets up the MvvmLight SimpleIoc container once in the constructor and exposes view models as
 * properties for XAML bindings. Services and view models are registered by type. Factory delegates
 * are registered for view models that need a runtime argument such as a Material, a tab or a
 * parameter, and each call to such a delegate builds a new view model. The properties and the
 * static Cleanup resolve through ServiceLocator.Current, which works only after the constructor
 * has linked it to SimpleIoc.Default.
 */
using System;
using CommonServiceLocator;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using static WorkParamConfigToolWPF.Utils.Helper;

namespace WorkParamConfigToolWPF.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            {
                // Without this, ServiceLocator.Current used by the properties and Cleanup would
                // not reach the registrations below.
                ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
                // Registering by type only stores how to build each service. SimpleIoc creates it
                // on the first GetInstance by filling its constructor from other registrations,
                // and then returns that same instance afterwards.
                SimpleIoc.Default.Register<BusinessObjectService>();
                SimpleIoc.Default.Register<IUserInteractionService, UserInteractionService>();
                SimpleIoc.Default.Register<IParameterDisplayManager, ParameterDisplayManager>();
                SimpleIoc.Default.Register<INavigator, Navigator>();
                SimpleIoc.Default.Register<EmptyViewModel>();
                SimpleIoc.Default.Register<WorkTypeEditorViewModel>();
                SimpleIoc.Default.Register<MaterialListLayoutViewModel>();
                SimpleIoc.Default.Register<TreatmentParameterEditorViewModel>();
                SimpleIoc.Default.Register<MaterialPropertiesViewModel>();
                SimpleIoc.Default.Register<CustomInfoFieldsViewModel>();
                SimpleIoc.Default.Register<ValueInputViewModel>();
                SimpleIoc.Default.Register<IMaterialActions, MaterialActions>();

                // This local delegate is not registered itself, but it is captured by the
                // factories below. Each call resolves the shared services at call time and builds
                // a fresh MaterialWorkTypeParametersViewModel for the given material.
                Func<Material, MaterialWorkTypeParametersViewModel> editParametersFactory = (Material material) => {
                    return new MaterialWorkTypeParametersViewModel(
                        material,
                        SimpleIoc.Default.GetInstance<BusinessObjectService>(),
                        SimpleIoc.Default.GetInstance<IUserInteractionService>()
                    );
                };

                // This must be declared after editParametersFactory because it passes that
                // delegate into each EditMaterialViewModel it builds.
                Func<Material, EditMaterialViewModel> editMaterialFactory = (Material material) => {
                    return new EditMaterialViewModel(
                        material,
                        SimpleIoc.Default.GetInstance<INavigator>(),
                        editParametersFactory,
                        SimpleIoc.Default.GetInstance<BusinessObjectService>(),
                        SimpleIoc.Default.GetInstance<IUserInteractionService>()
                    );
                };

                // The container calls the outer lambda to get the delegate and caches it.
                // Consumers must ask for exactly this delegate type, which returns
                // MainContentViewModel, and each call creates a new MaterialTabsViewModel for that
                // material and tab.
                SimpleIoc.Default.Register<Func<Material, MaterialTabsViewModel.MaterialTab, MainContentViewModel>>(
                    () => {
                        return (Material material, MaterialTabsViewModel.MaterialTab tab) => new MaterialTabsViewModel(
                            material,
                            tab,
                            SimpleIoc.Default.GetInstance<IMaterialActions>(),
                            editParametersFactory,
                            editMaterialFactory
                        );
                    }
                );

                // AddMaterialViewModel gets no material, only the shared navigator, the services
                // and the parameter-editor factory.
                SimpleIoc.Default.Register<Func<AddMaterialViewModel>>(
                () =>
                {
                    return () => new AddMaterialViewModel(
                        SimpleIoc.Default.GetInstance<INavigator>(),
                        editParametersFactory,
                        SimpleIoc.Default.GetInstance<BusinessObjectService>(),
                        SimpleIoc.Default.GetInstance<IUserInteractionService>()
                    );
                });

                // Each call constructs an EditWorkParameterViewModel. That triggers a DAO lookup
                // by the parameter's ShortName and sends an edit hint on the default messenger.
                SimpleIoc.Default.Register<Func<AParameter, EditWorkParameterViewModel>>(
                    () =>
                    {
                        return (AParameter parameter) =>
                            new EditWorkParameterViewModel(
                                parameter,
                                SimpleIoc.Default.GetInstance<INavigator>(),
                                SimpleIoc.Default.GetInstance<IUserInteractionService>(),
                                SimpleIoc.Default.GetInstance<BusinessObjectService>(),
                                SimpleIoc.Default.GetInstance<IParameterDisplayManager>()
                            );
                    }
                );

                // This factory has no arguments because an add screen starts without a parameter.
                // It is also what the abstract editor registration below resolves through.
                SimpleIoc.Default.Register<Func<AddWorkParameterViewModel>>(
                    () =>
                    {
                        return () =>
                            new AddWorkParameterViewModel(
                                SimpleIoc.Default.GetInstance<INavigator>(),
                                SimpleIoc.Default.GetInstance<IUserInteractionService>(),
                                SimpleIoc.Default.GetInstance<BusinessObjectService>(),
                                SimpleIoc.Default.GetInstance<IParameterDisplayManager>()
                            );
                    }
                );

                // The abstract editor resolves to one add-parameter screen made by the factory above.
                SimpleIoc.Default.Register<WorkParameterEditorViewModel>(() => SimpleIoc.Default.GetInstance<Func<AddWorkParameterViewModel>>()());
            }

            // Constructor dependencies are resolved only at the first GetInstance, so these view
            // models may depend on anything registered above.
            SimpleIoc.Default.Register<MaterialSidebarViewModel>();
            SimpleIoc.Default.Register<WorkTypeSidebarViewModel>();
            SimpleIoc.Default.Register<ParameterSidebarViewModel>();
            SimpleIoc.Default.Register<WorkParamsConfigToolViewModel>();
        }

        #region view model instances
        /// <summary>
        /// Each getter returns the container's cached instance, so repeated bindings share one view
        /// model per type.
        /// </summary>
        public WorkParamsConfigToolViewModel WorkParamsConfigToolViewModelInstance
        {
            get
            {
                return ServiceLocator.Current.GetInstance<WorkParamsConfigToolViewModel>();
            }
        }
        public WorkTypeEditorViewModel WorkTypeEditorViewModelInstance
        {
            get
            {
                return ServiceLocator.Current.GetInstance<WorkTypeEditorViewModel>();
            }
        }
        /// <summary>
        /// WorkParameterEditorViewModel is abstract: the container gives the add-parameter screen
        /// registered for it.
        /// </summary>
        public WorkParameterEditorViewModel WorkParameterEditorViewModelInstance
        {
            get
            {
                return ServiceLocator.Current.GetInstance<WorkParameterEditorViewModel>();
            }
        }
        public MaterialListLayoutViewModel MaterialListLayoutViewModelInstance
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MaterialListLayoutViewModel>();
            }
        }
        public TreatmentParameterEditorViewModel TreatmentParameterEditorViewModelInstance
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TreatmentParameterEditorViewModel>();
            }
        }
        public MaterialPropertiesViewModel MaterialPropertiesViewModelInstance
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MaterialPropertiesViewModel>();
            }
        }
        public CustomInfoFieldsViewModel CustomInfoFieldsViewModelInstance
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CustomInfoFieldsViewModel>();
            }
        }
        /// <summary>
        /// This resolves each of the six view models exposed as properties and calls Cleanup on it.
        /// A view model not yet created is constructed by GetInstance just before being cleaned up.
        /// </summary>
        public static void Cleanup()
        {
            ServiceLocator.Current.GetInstance<WorkParamsConfigToolViewModel>().Cleanup();
            ServiceLocator.Current.GetInstance<WorkTypeEditorViewModel>().Cleanup();
            ServiceLocator.Current.GetInstance<MaterialListLayoutViewModel>().Cleanup();
            ServiceLocator.Current.GetInstance<TreatmentParameterEditorViewModel>().Cleanup();
            ServiceLocator.Current.GetInstance<MaterialPropertiesViewModel>().Cleanup();
            ServiceLocator.Current.GetInstance<CustomInfoFieldsViewModel>().Cleanup();
        }
        #endregion

    }
}
