/*
 * Syncs one parameter value with a WorkTypeParameterBase in both directions and can copy itself
 * onto another IParameterValueViewModel.
 */
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;

namespace WorkParamConfigToolWPF.ViewModel
{
    public interface IParameterValueViewModel
    {
        string DisplayName { get; }

        void CommitToModel(WorkTypeParameterBase parameter);

        void RevertFromModel(WorkTypeParameterBase parameter);

        void ApplyToOther(IParameterValueViewModel parameterValueViewModel);
    }
}
