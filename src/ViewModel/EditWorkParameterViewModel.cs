/*
 * Two editor view models share the WorkParameterEditorViewModel base and differ in the parameter
 * they hand it and in IsInEditMode. The edit variant reloads the stored parameter through the work
 * parameter DAO and broadcasts a hint on the default messenger. The add variant starts from no
 * parameter.
 */
using CommonServiceLocator;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;

namespace WorkParamConfigToolWPF.ViewModel
{
    /// <summary>
    /// A ViewModel for editing a work parameter
    /// </summary>
    public class EditWorkParameterViewModel : WorkParameterEditorViewModel
    {

        /// <summary>
        /// The base receives the item the DAO returns for parameter.ShortName, not the passed
        /// object, so edits work on the stored copy looked up by that name.
        /// </summary>
        public EditWorkParameterViewModel(AParameter parameter, INavigator navigator, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService, IParameterDisplayManager parameterDisplayManager)
            : base(Utils.Helper.DAOFactory.WorkParameterDAO.GetItem(parameter.ShortName), navigator, userInteractionService, businessObjectService, parameterDisplayManager)
        {
            // The hint text is a resource key, and any recipient registered on Messenger.Default
            // for Hint gets it during construction.
            Messenger.Default.Send(new Hint()
            {
                Text="WorkParamConfigToolWPF.WorkParameterEditor.EditParameterHintText"
            });
        }

        public override bool IsInEditMode => true;
    }



    public class AddWorkParameterViewModel : WorkParameterEditorViewModel
    {

        public AddWorkParameterViewModel(INavigator navigator, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService, IParameterDisplayManager parameterDisplayManager)
            : base(null, navigator, userInteractionService, businessObjectService, parameterDisplayManager)
        {
            // This clears the base field after the base constructor has run, so an add screen
            // starts with no parameter.
            _workParameter = null;
        }

        public override bool IsInEditMode => false;
    }
}
