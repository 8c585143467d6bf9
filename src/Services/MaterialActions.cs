/*
 * Groups the material commands of the tool: deleting and copying run through the user-interaction
 * and business-object services, and the two edit commands hand lazily built view models to the
 * navigator. The constructor turns one two-argument view model factory into two one-argument
 * factories, each fixed to one tab of the material screen. Callers may pass callbacks that run
 * only once the user has confirmed or navigation has succeeded.
 */
using System;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalGUIHelper;
using WorkParamConfigToolWPF.ViewModel;

namespace WorkParamConfigToolWPF.Services
{
    public class MaterialActions : IMaterialActions
    {
        private readonly INavigator _navigator;
        private readonly IUserInteractionService _userInteractionService;
        private readonly BusinessObjectService _businessObjectService;
        private readonly Func<Material, MainContentViewModel> _editMaterialViewModelFactory;
        private readonly Func<Material, MainContentViewModel> _editMaterialWorkTypeParametersViewModelFactory;

        public MaterialActions(INavigator navigator, Func<Material, MaterialTabsViewModel.MaterialTab, MainContentViewModel> editMaterialViewModelFactory, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService)
        {
            _navigator = navigator;
            // Opens the material editor on the AdvancedOptions tab.
            _editMaterialViewModelFactory = material =>
                editMaterialViewModelFactory(material, MaterialTabsViewModel.MaterialTab.AdvancedOptions);
            // Same editor, but opened on the Parameters tab.
            _editMaterialWorkTypeParametersViewModelFactory = material =>
                editMaterialViewModelFactory(material, MaterialTabsViewModel.MaterialTab.Parameters);
            _userInteractionService = userInteractionService;
            _businessObjectService = businessObjectService;
        }

        public void DeleteMaterial(Material material, Action onConfirm = null)
        {
            // Nothing happens, and onConfirm is not called, unless the user confirms.
            if (!_userInteractionService.ConfirmDangerousOperation()) return;
            // The callback runs before the deletion and outside the hourglass, so it sees the
            // material while it still exists.
            onConfirm?.Invoke();
            // Disposing the holder at the end of the block removes the hourglass again, even if
            // the deletion throws.
            using (new HourGlassHolder())
            {
                _businessObjectService.DeleteMaterial(material);
            }
        }

        public void CopyMaterial(Material material)
        {
            var newName = _userInteractionService.RequestValueFromUser(string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.CopyMaterial.Headline"], material.FullName));
            // Null means the user cancelled. An empty string is not treated as a cancel and is
            // passed on to the copy.
            if (newName == null)
            {
                return;
            }

            // CopyMaterial fills this through ref only when it fails, and the text is then shown
            // to the user.
            var errorMessage = "";
            if (!_businessObjectService.CopyMaterial(material, newName, ref errorMessage))
            {
                _userInteractionService.ShowErrorMessage(errorMessage);
            }
        }

        public void EditMaterial(Material material, Action onNavigationSuccessful = null)
        {
            // The factory is passed unevaluated, so the navigator decides when to build the view
            // model. The callback runs only when navigation returns true.
            if (_navigator.TryNavigateTo(() => _editMaterialViewModelFactory(material))&& onNavigationSuccessful != null)
            {
                onNavigationSuccessful();
            }
        }

        public void EditMaterialWorkTypeParameters(Material material, Action onNavigationSuccessful = null)
        {
            if (_navigator.TryNavigateTo(() => _editMaterialWorkTypeParametersViewModelFactory(material)) && onNavigationSuccessful != null)
            {
                onNavigationSuccessful();
            }
        }
    }
}
