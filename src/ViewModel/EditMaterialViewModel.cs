/*
 * Edits an existing material through the shared material editor. It differs from the add variant
 * only in the hint text key passed to the base and in reporting edit mode as true.
 */
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.DataAccess.Model;
using System;
using WorkParamConfigToolWPF.Services;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class EditMaterialViewModel : MaterialEditorViewModel
    {
        public EditMaterialViewModel(Material material, INavigator navigator, Func<Material, MaterialWorkTypeParametersViewModel> materialWorkTypeParametersViewModelFactory, BusinessObjectService businessObjectService, IUserInteractionService userInteractionService)
            : base(material, "WorkParamConfigToolWPF.MaterialEditor.EditMaterialHintText", navigator, materialWorkTypeParametersViewModelFactory, businessObjectService, userInteractionService)
        {
        }
        
        public bool IsInEditMode { get { return true; } }

        /// <summary>
        /// Any read of Headline throws, so a view must not bind this view model's headline
        /// directly.
        /// </summary>
        public override string Headline { get { throw new NotImplementedException("Do not use the MaterialEditorViewModel directly. It is only meant for use inside MaterialTabsViewModel."); } }
    }
}
