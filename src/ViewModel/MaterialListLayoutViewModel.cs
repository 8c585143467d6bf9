/*
 * Loads the stored material filter categories and the material order into two observable
 * collections and lets the user add, remove, edit and reorder them. It writes both back to
 * WorkParamsInfo.Default on commit. Every edit, whether through a command or a category's
 * PropertyChanged, sets IsChanged. Show reloads from storage through RevertChanges and only
 * afterwards clears IsChanged, because reloading adds categories and each addition marks the view
 * as changed. A successful commit ends by announcing WorkParamsInfo.Default with
 * WorkParametersInfoChangedMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects;
using DentalDB.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    /// <summary>
    /// Edits the layout of the material list: the filter categories and the order of the
    /// materials. Both are saved where the material sidebar reads them, and the sidebar reloads.
    /// </summary>
    public class MaterialListLayoutViewModel : MainContentViewModel, IShowableViewModel
    {
        public MaterialListLayoutViewModel()
        {
            // Both collections are created once here and afterwards only cleared and refilled, so
            // views bound to them keep the same instances.
            Categories = new ObservableCollection<MaterialFilterCategoryViewModel>();
            Materials = new ObservableCollection<Material>();
            AddCategoryCommand = new RelayCommand(() => AddCategory(new MaterialFilterCategoryViewModel()));
            RemoveCategoryCommand = new RelayCommand<MaterialFilterCategoryViewModel>(category =>
            {
                Categories.Remove(category);
                IsChanged = true;
            });
            MoveMaterialUpCommand = new RelayCommand<Material>(material => MoveMaterial(material, -1));
            MoveMaterialDownCommand = new RelayCommand<Material>(material => MoveMaterial(material, 1));
        }

        public override string Headline => ConfigBase.Translation[TranslationKeys.TITLE_MATERIAL_LIST_LAYOUT];

        public ObservableCollection<MaterialFilterCategoryViewModel> Categories { get; private set; }

        /// <summary>The materials in the order the material list shows them.</summary>
        public ObservableCollection<Material> Materials { get; private set; }

        public RelayCommand AddCategoryCommand { get; private set; }

        public RelayCommand<MaterialFilterCategoryViewModel> RemoveCategoryCommand { get; private set; }

        public RelayCommand<Material> MoveMaterialUpCommand { get; private set; }

        public RelayCommand<Material> MoveMaterialDownCommand { get; private set; }

        public void Show()
        {
            RevertChanges();
            // RevertChanges adds each stored category through AddCategory, which sets IsChanged,
            // so resetting it here makes a freshly shown view start unchanged.
            IsChanged = false;
        }

        protected override bool CommitChanges()
        {
            // The filter list is written first: if it throws ArgumentException, the message goes
            // to the error message box and false is returned before SetMaterialSortOrder runs, so
            // a rejected filter also leaves the material order unsaved.
            try
            {
                DentalDB.DentalObjects.Utils.Utils.SetMaterialFilterList(WorkParamsInfo.Default,
                    Categories.Select(c => new MaterialFilterItem(c.Description, c.Regexp, c.IsDefault)));
            }
            catch (ArgumentException e)
            {
                Messenger.Default.Send(new NotificationMessage(e.Message), Helper.SHOW_ERROR_MESSAGE_BOX_TOKEN);
                return false;
            }
            // The order is stored as the short names in the list's current order.
            WorkParamsInfo.Default.SetMaterialSortOrder(Materials.Select(m => m.ShortName).ToList());
            Messenger.Default.Send(new WorkParametersInfoChangedMessage(WorkParamsInfo.Default));
            return true;
        }

        protected override void RevertChanges()
        {
            Categories.Clear();
            var filter = DentalDB.DentalObjects.Utils.Utils.GetMaterialFilter(WorkParamsInfo.Default);
            // When the stored filter cannot be read, the category list stays empty.
            if (filter.Success)
            {
                foreach (var item in filter.Result.MaterialFilterList)
                {
                    AddCategory(new MaterialFilterCategoryViewModel { Description = item.Description, Regexp = item.Regexp, IsDefault = item.IsDefault });
                }
            }

            // Materials missing from the stored order follow the ordered ones, by short name.
            Materials.Clear();
            foreach (var material in ExportUtil.SortedMaterials())
            {
                Materials.Add(material);
            }
        }

        private void AddCategory(MaterialFilterCategoryViewModel category)
        {
            // Any later edit of the category's Description, Regexp or IsDefault marks the layout
            // as changed.
            category.PropertyChanged += (s, e) => IsChanged = true;
            Categories.Add(category);
            IsChanged = true;
        }

        private void MoveMaterial(Material material, int offset)
        {
            var index = Materials.IndexOf(material);
            var newIndex = index + offset;
            // Moves that would leave the list are ignored: with three materials, moving the last
            // one (index 2) down gives newIndex 3, which is not below Count 3, so nothing changes;
            // a material not in the list gives index -1 and is ignored as well.
            if (index < 0 || newIndex < 0 || newIndex >= Materials.Count)
                return;
            Materials.Move(index, newIndex);
            IsChanged = true;
        }
    }

    /// <summary>
    /// A category of the material list: the materials whose short name matches Regexp.
    /// </summary>
    public class MaterialFilterCategoryViewModel : ObservableObject
    {
        /// <summary>
        /// A new category starts with an empty description and pattern and is not the default; the
        /// Set calls below raise PropertyChanged only when the value actually changes.
        /// </summary>
        private string _description = "";
        private string _regexp = "";
        private bool _isDefault;

        public string Description
        {
            get => _description;
            set => Set(() => Description, ref _description, value);
        }

        public string Regexp
        {
            get => _regexp;
            set => Set(() => Regexp, ref _regexp, value);
        }

        public bool IsDefault
        {
            get => _isDefault;
            set => Set(() => IsDefault, ref _isDefault, value);
        }
    }
}
