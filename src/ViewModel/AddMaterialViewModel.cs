/*
 * Backs the add-material editor, which starts from a new material with an empty short name. Before
 * the inherited commit runs, it checks the trimmed short name against the material store. If an
 * item with that name already exists, it shows a translated error and refuses to save.
 */
using DentalDB.Base.WorkParameters.Model.Materials;
using System;
using DentalConfig;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class AddMaterialViewModel : MaterialEditorViewModel
    {
        private readonly IUserInteractionService _userInteractionService;

        public AddMaterialViewModel(INavigator navigator, Func<Material, MaterialWorkTypeParametersViewModel> materialWorkTypeParametersViewModelFactory, BusinessObjectService businessObjectService, IUserInteractionService userInteractionService)
            : base(new Material { ShortName = "" }, "WorkParamConfigToolWPF.MaterialEditor.AddMaterialHintText", navigator, materialWorkTypeParametersViewModelFactory, businessObjectService, userInteractionService)
        {
            _userInteractionService = userInteractionService;
        }

        public bool IsInEditMode { get { return false; } }

        protected override bool CommitChanges()
        {
            // The lookup uses the trimmed text, so " ABC " is checked as "ABC" and still counts as
            // a duplicate of an existing "ABC".
            string shortName = MaterialShortName.Trim();
            if (Helper.DAOFactory.MaterialDAO.GetItem(shortName) != null)
            {
                _userInteractionService.ShowErrorMessage(string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.MaterialExists"], shortName));
                // Returning false skips the base commit entirely, so nothing from this attempt is
                // saved.
                return false;
            }

            return base.CommitChanges();
        }

        public override string Headline { get { return "WorkParamConfigToolWPF.AddMaterial.Headline"; } }
    }
}
