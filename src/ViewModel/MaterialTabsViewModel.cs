/*
 * Hosts the editor for one material as two tabs, parameters per work type and advanced options,
 * and builds only the view model of the tab being shown. Switching tabs first asks the current
 * tab's view model to discard its changes; if it refuses, the selection snaps back to the old tab.
 * Save and revert are delegated to whichever tab is current, and the change flag follows
 * IsContentChanged messages. Small companion classes supply title-bar commands for copying and
 * deleting the material, and a headline command that copies its short name to the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model.Materials;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using static WorkParamConfigToolWPF.Utils.Helper;

namespace WorkParamConfigToolWPF.ViewModel;

public class MaterialTabsViewModel : MainContentViewModel
{
    /// <summary>
    /// The values double as tab indexes (Parameters is 0, AdvancedOptions is 1), which
    /// CurrentViewModel and the SelectedTabIndex cast rely on.
    /// </summary>
    public enum MaterialTab
    {
        Parameters,
        AdvancedOptions,
    }

    private readonly Material _material;
    private readonly Func<Material, MaterialWorkTypeParametersViewModel> _editParametersViewModelFactory;
    private readonly Func<Material, EditMaterialViewModel> _editMaterialViewModelFactory;
    private int _selectedTabIndex;
    private MaterialWorkTypeParametersViewModel _parameterViewModel;
    private EditMaterialViewModel _materialEditorViewModel;
    private readonly object _customTitleBarContent;
    private readonly MaterialTabsHeadlineContent _additionalHeadlineContent;

    public MaterialTabsViewModel(Material material, MaterialTab initialTab, IMaterialActions materialActions, Func<Material, MaterialWorkTypeParametersViewModel> editParametersViewModelFactory, Func<Material, EditMaterialViewModel> editMaterialViewModelFactory)
    {
        _material = material;
        _editParametersViewModelFactory = editParametersViewModelFactory;
        _editMaterialViewModelFactory = editMaterialViewModelFactory;
        // The delete callback clears IsChanged once the delete action invokes it.
        _customTitleBarContent = new MaterialTabsTitleContent(() => materialActions.CopyMaterial(_material),
                                                              () => materialActions.DeleteMaterial(_material, () => IsChanged = false));

        _additionalHeadlineContent = new MaterialTabsHeadlineContent(material);

        _selectedTabIndex = (int)initialTab;
        LoadTab(initialTab);

        // Any IsContentChanged message on the default messenger sets this view model's change
        // flag.
        Messenger.Default.Register<IsContentChanged>(this, OnIsContentChanged);
    }

    private void OnIsContentChanged(IsContentChanged msg)
    {
        IsChanged = msg.IsChanged;
    }

    public override object CustomTitleBarContent => _customTitleBarContent;
    public override object AdditionalHeadlineContent => _additionalHeadlineContent;

    /// <summary>
    /// Every tab switch builds a new view model from the factory, so edits held by the replaced
    /// instance are not kept, and IsChanged restarts as false.
    /// </summary>
    private void LoadTab(MaterialTab tab)
    {
        ViewHelper.ShowHourGlassUntilIdle();
        switch (tab)
        {
            case MaterialTab.Parameters:
                ParameterViewModel = _editParametersViewModelFactory(_material);
                break;
            default:
                MaterialEditorViewModel = _editMaterialViewModelFactory(_material);
                break;
        }

        IsChanged = false;
    }

    public int SelectedTabIndex
    {
        get { return _selectedTabIndex; }
        set
        {
            if (_selectedTabIndex == value)
                return;
            int oldIndex = _selectedTabIndex;
            // Captured before the index changes, because CurrentViewModel is chosen by
            // SelectedTabIndex.
            MainContentViewModel currentViewModel = CurrentViewModel;
            _selectedTabIndex = value;
            RaisePropertyChanged(() => SelectedTabIndex);
            // The new index is already stored and raised; the new tab is loaded only if the old
            // tab gives up its changes.
            if (currentViewModel.TryRejectChanges())
            {
                LoadTab((MaterialTab)value);
            }
            else
            {
                (Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke((Action)(() =>
                                                                                                      {
                                                                                                          // The reset is queued at ContextIdle, so it reaches
                                                                                                          // the UI after the current selection change has been
                                                                                                          // processed. Writing the field directly avoids
                                                                                                          // re-entering this setter and asking
                                                                                                          // TryRejectChanges again.
                                                                                                          _selectedTabIndex = oldIndex;
                                                                                                          RaisePropertyChanged(() => SelectedTabIndex);
                                                                                                      }), DispatcherPriority.ContextIdle);
            }
        }
    }

    public MaterialWorkTypeParametersViewModel ParameterViewModel
    {
        get { return _parameterViewModel; }
        set { Set(() => ParameterViewModel, ref _parameterViewModel, value); }
    }

    public EditMaterialViewModel MaterialEditorViewModel
    {
        get { return _materialEditorViewModel; }
        set { Set(() => MaterialEditorViewModel, ref _materialEditorViewModel, value); }
    }

    /// <summary>
    /// Index 0 selects the parameters editor; any other index selects the advanced editor.
    /// </summary>
    private MainContentViewModel CurrentViewModel => SelectedTabIndex == 0 ? ParameterViewModel : MaterialEditorViewModel;

    protected override bool CommitChanges()
    {
        return CurrentViewModel.AcceptChanges();
    }

    protected override void RevertChanges()
    {
        CurrentViewModel.RejectChanges();
    }

    public override string Headline => string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.EditMaterial.Headline"], _material.FullName);
}

public class MaterialTabsTitleContent
{
    public MaterialTabsTitleContent(Action copyMaterial, Action deleteMaterial)
    {
        // The true flag keeps the passed delegates alive, because MvvmLight's RelayCommand
        // otherwise holds them through weak references.
        CopyMaterial = new RelayCommand(copyMaterial, true);
        DeleteMaterial = new RelayCommand(deleteMaterial, true);
    }

    public RelayCommand CopyMaterial { get; private set; }
    public RelayCommand DeleteMaterial { get; private set; }
}

public class MaterialTabsHeadlineContent
{
    private readonly Material _material;

    public MaterialTabsHeadlineContent(Material material)
    {
        _material = material;
        CopyNameToClipboard = new RelayCommand(() => System.Windows.Clipboard.SetText(_material.ShortName), true);
    }

    public string ShortName => _material.ShortName;

    public RelayCommand CopyNameToClipboard { get; private set; }
}
