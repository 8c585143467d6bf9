/*
 * Pairs pushing edited values into the model with reloading them from it.
 */
namespace WorkParamConfigToolWPF.ViewModel
{
    public interface ICommittable
    {
        void CommitValuesToModel();

        void RestoreValuesFromModel();
    }
}
