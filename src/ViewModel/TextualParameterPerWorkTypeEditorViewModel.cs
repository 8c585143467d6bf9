/*
 * Specialises the per-work-type parameter editor for textual parameters, whose values are strings
 * chosen from the parameter's ParameterList. Each override is a hook for the base editor. Two read
 * a work type's stored value and the material default through BusinessObjectService. Two build a
 * TextualParameterValueViewModel, one per work type and one for the material default. The last
 * resets the material default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using DentalConfig;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using GalaSoft.MvvmLight.Command;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class TextualParameterPerWorkTypeEditorViewModel : ParameterPerWorkTypeEditorViewModel<TextualParameter, string, TextualParameterValueViewModel>
    {
        public TextualParameterPerWorkTypeEditorViewModel(List<WorkType> allWorkTypes, Material material, TextualParameter parameter, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService)
            : base(allWorkTypes, material, parameter, userInteractionService, businessObjectService)
        {
        }

        protected override string GetWorkDefinitionParameterValue(Material material, WorkType workType, TextualParameter parameter, BusinessObjectService businessObjectService)
        {
            return businessObjectService.GetWorkDefinitionParameterValue(material, workType, parameter);
        }

        protected override string GetDefault(Material material, List<WorkType> applicableWorkTypes, TextualParameter parameter, BusinessObjectService businessObjectService)
        {
            // The default is derived from the whole list of applicable work types rather than from
            // a single work type.
            return businessObjectService.GetTextualMaterialParameterDefault(material, applicableWorkTypes, parameter);
        }

        protected override TextualParameterValueViewModel CreateValueEditor(WorkType workType, Material material, TextualParameter parameter, BusinessObjectService businessObjectService)
        {
            // The value string must equal the ShortName of an entry in ParameterList, because the
            // value view model resolves it with First. No context actions are offered.
            return new TextualParameterValueViewModel
            (
                new WorkTypeImageViewModel(workType.Image, new SolidColorBrush(ConfigBase.ColorParams.GetColorWPF(workType.ShortName))),
                workType.GetOneLineDisplayName(), 
                businessObjectService.GetTextualWorkDefinitionParameterValue(material, workType, parameter), 
                parameter.ParameterList, 
                Enumerable.Empty<Tuple<string, RelayCommand>>()
            );
        }

        protected override TextualParameterValueViewModel CreateMaterialDefaultViewModel(ImageSource image, string name, string value, TextualParameter parameter)
        {
            return new TextualParameterValueViewModel(new MaterialDefaultImageViewModel(image), name, value, parameter.ParameterList, Enumerable.Empty<Tuple<string, RelayCommand>>());
        }

        protected override void ResetMaterialDefaultToParameterDefault(TextualParameter parameter)
        {
            // The material default is replaced with the parameter's own DefaultValue.
            MaterialDefault.Value = parameter.DefaultValue;
        }
    }
}
