/*
 * Wraps one Material for display in a list and binds its edit, parameter-edit, copy and delete
 * commands to an IMaterialActions implementation.
 */
using DentalDB.Base.WorkParameters.DAO;
using DentalDB.Base.WorkParameters.Model.Materials;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Media;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class MaterialViewModel : ViewModelBase
    {
        public MaterialViewModel(Material material, IMaterialActions materialActions, Action<MaterialViewModel> onEdit)
        {
            Material = material;
            // Both edit actions get a callback that hands this wrapper to onEdit, letting the
            // owner react to the edit; copy and delete pass none. The true argument makes
            // MvvmLight's RelayCommand keep the lambdas' targets strongly referenced.
            EditMaterialCommand = new RelayCommand(
                () => materialActions.EditMaterial(Material, () => onEdit(this)), true);
            EditParametersCommand = new RelayCommand(
                () => materialActions.EditMaterialWorkTypeParameters(Material, () => onEdit(this)), true);
            CopyCommand = new RelayCommand(
                () => materialActions.CopyMaterial(Material), true);
            DeleteCommand = new RelayCommand(
                () => materialActions.DeleteMaterial(Material, null), true);
        }

        public ImageSource BitmapImage
        {
            // These getters read through Material each time, so after Refresh they reflect the
            // reloaded instance.
            get { return Material.BitmapImage; }
        }

        public string Name
        {
            get { return Material.FullName; }
        }

        public string ShortName
        {
            get { return Material.ShortName; }
        }

        public Material Material { get; set; }

        public RelayCommand EditMaterialCommand { get; private set; }
        public RelayCommand EditParametersCommand { get; private set; }
        public RelayCommand CopyCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }

        internal void Refresh()
        {
            // Reloads by short name and replaces the wrapped instance, which the commands use.
            Material = Helper.DAOFactory.MaterialDAO.GetItem(Material.ShortName);
            // ShortName is not raised because it is the lookup key and so stays the same.
            RaisePropertyChanged(() => BitmapImage);
            RaisePropertyChanged(() => Name);
        }
    }
}
