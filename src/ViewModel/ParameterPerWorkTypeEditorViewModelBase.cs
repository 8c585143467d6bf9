/*
 * Common base for per-work-type parameter editors. It carries a visibility flag that starts true
 * and raises PropertyChanged on every set, and the parameter's display and short names, which
 * subclasses fill in. It also declares abstract commit and restore methods, which each editor must
 * implement to satisfy ICommittable.
 */
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public abstract class ParameterPerWorkTypeEditorViewModelBase : ViewModelBase, ICommittable
    {
        private bool _visible = true;

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                RaisePropertyChanged(() => Visible);
            }
        }

        public string ParameterDisplayName { get; protected set; }
        public string ParameterShortName { get; protected set; }

        public abstract void CommitValuesToModel();
        public abstract void RestoreValuesFromModel();
    }
}
