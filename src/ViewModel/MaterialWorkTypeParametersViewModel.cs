/*
 * Edits every numeric, enumerative and textual work parameter of one material across all work
 * types. All work types are loaded once, and that list is shared by every editor. Committing
 * therefore writes each editor's values into the model and then saves the whole list in one call.
 * Property-change messages from parameter value view models and child add/remove messages raise
 * the change flag, and a text filter toggles each editor's visibility.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using EnumerableExtensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using WorkParamConfigToolWPF.Services;
using static WorkParamConfigToolWPF.Utils.Helper;

namespace WorkParamConfigToolWPF.ViewModel;

public class MaterialWorkTypeParametersViewModel : MainContentViewModel
{
    private readonly Material _material;
    private readonly BusinessObjectService _businessObjectService;
    private readonly List<WorkType> _allWorkTypes;
    private string _parameterFilter = "";

    public MaterialWorkTypeParametersViewModel(Material material, BusinessObjectService businessObjectService, IUserInteractionService userInteractionService)
    {
        _material = material;
        _businessObjectService = businessObjectService;

        // Shared by all parameter editors and saved as a whole in CommitChanges.
        _allWorkTypes = DAOFactory.WorkTypeDAO.GetItems().ToList();

        var numericParameterVMs = businessObjectService.GetNumericWorkParameters(material).Select(p => new NumericParameterPerWorkTypeEditorViewModel(_allWorkTypes, material, p, userInteractionService, businessObjectService));
        var enumerativeParameterVMs = businessObjectService.GetEnumerativeWorkParameters(material).Select(p => new EnumerativeParameterPerWorkTypeEditorViewModel(_allWorkTypes, material, p, userInteractionService, businessObjectService));
        var textualParameterVMs = businessObjectService.GetTextualWorkParameters(material).Select(p => new TextualParameterPerWorkTypeEditorViewModel(_allWorkTypes, material, p, userInteractionService, businessObjectService));
        // The three kinds of editor are merged into one list sorted by display name.
        Parameters = new ObservableCollection<ParameterPerWorkTypeEditorViewModelBase>(numericParameterVMs.Cast<ParameterPerWorkTypeEditorViewModelBase>().Concat(enumerativeParameterVMs).Concat(textualParameterVMs).OrderBy(x => x.ParameterDisplayName));

        DiscardCommand = new RelayCommand(RejectChanges, CanSave);

        // The true flag also delivers messages derived from PropertyChangedMessageBase, so every
        // generic property-changed message reaches the handler.
        Messenger.Default.Register(this, true, (PropertyChangedMessageBase message) => ChildPropertyChanged(message));
        Messenger.Default.Register<ChildAddedOrRemovedMessage>(this, SpecificValueAddedOrRemoved);
    }

    public override string Headline => _material.FullName;

    public ObservableCollection<ParameterPerWorkTypeEditorViewModelBase> Parameters { get; private set; }

    public RelayCommand DiscardCommand { get; private set; }

    public string ParameterFilter
    {
        get { return _parameterFilter; }
        set
        {
            Set(() => ParameterFilter, ref _parameterFilter, value);
            // Only Visible changes; the collection itself keeps all parameters.
            Parameters.ForEach(p => p.Visible = ParameterFilterPredicate(p));
        }
    }

    private bool ParameterFilterPredicate(ParameterPerWorkTypeEditorViewModelBase parameter)
    {
        // Case-insensitive substring match on the display or short name; an empty filter shows
        // every parameter.
        return parameter.ParameterDisplayName.ToLower().Contains(ParameterFilter.ToLower()) || parameter.ParameterShortName.ToLower().Contains(ParameterFilter.ToLower());
    }

    protected override bool CommitChanges()
    {
        foreach (var param in Parameters)
        {
            param.CommitValuesToModel();
        }
        // Runs after every editor has written back, because the editors' values land in these
        // shared work types.
        _businessObjectService.SaveWorkTypes(_allWorkTypes);

        return true;
    }

    protected override void RevertChanges()
    {
        foreach (ParameterPerWorkTypeEditorViewModelBase param in Parameters)
        {
            param.RestoreValuesFromModel();
        }
    }

    private void ChildPropertyChanged(PropertyChangedMessageBase message)
    {
        // Messages from other senders are ignored, so only edits to parameter values count as
        // changes.
        if (message.Sender is not IParameterValueViewModel)
            return;
        IsChanged = true;
    }

    private void SpecificValueAddedOrRemoved(ChildAddedOrRemovedMessage obj)
    {
        // Any add or remove message marks the content as changed, whoever sent it.
        IsChanged = true;
    }
}
