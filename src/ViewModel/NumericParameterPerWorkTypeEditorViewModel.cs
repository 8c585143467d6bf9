/*
 * Specializes the generic per-work-type editor for ranged numeric parameters by supplying how
 * values are fetched, defaulted and wrapped. The fetch and default overrides route straight to
 * BusinessObjectService. The two factory overrides build NumericParameterValueViewModel rows,
 * either for a work type or for the material default. Resetting the material default copies the
 * parameter's own default, minimum and maximum into it.
 */
using System.Collections.Generic;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class NumericParameterPerWorkTypeEditorViewModel :
        ParameterPerWorkTypeEditorViewModel<NumericParameterRanged, RangedNumericValue, NumericParameterValueViewModel>
    {
        public NumericParameterPerWorkTypeEditorViewModel(List<WorkType> allWorkTypes, Material material, NumericParameterRanged parameter, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService)
            : base(allWorkTypes, material, parameter, userInteractionService, businessObjectService)
        {
        }

        protected override RangedNumericValue GetWorkDefinitionParameterValue(Material material, WorkType workType, NumericParameterRanged parameter, BusinessObjectService businessObjectService)
        {
            return businessObjectService.GetWorkDefinitionParameterValue(material, workType, parameter);
        }

        protected override RangedNumericValue GetDefault(Material material, List<WorkType> applicableWorkTypes,
                                                         NumericParameterRanged parameter, BusinessObjectService businessObjectService)
        {
            return businessObjectService.GetNumericMaterialParameterDefault(material, applicableWorkTypes, parameter);
        }

        protected override NumericParameterValueViewModel CreateValueEditor(WorkType workType, Material material, NumericParameterRanged parameter, BusinessObjectService businessObjectService)
        {
            // A work type row shows the work type's image, tinted with the colour configured for
            // its short name, together with its one-line name, its value and the parameter's unit.
            // The value comes from the service directly, not through the
            // GetWorkDefinitionParameterValue override.
            return new NumericParameterValueViewModel(
                new WorkTypeImageViewModel(workType.Image, new System.Windows.Media.SolidColorBrush(DentalConfig.ConfigBase.ColorParams.GetColorWPF(workType.ShortName))),
                workType.GetOneLineDisplayName(),
                businessObjectService.GetWorkDefinitionParameterValue(material, workType, parameter),
                parameter.Unit);
        }

        protected override NumericParameterValueViewModel CreateMaterialDefaultViewModel(System.Windows.Media.ImageSource image, string name, RangedNumericValue value, NumericParameterRanged parameter)
        {
            return new NumericParameterValueViewModel(new MaterialDefaultImageViewModel(image), name, value, parameter.Unit);
        }

        protected override void ResetMaterialDefaultToParameterDefault(NumericParameterRanged parameter)
        {
            // DefaultValue is read through the NumericParameter cast, while the range comes from
            // the ranged parameter. Converting a double to decimal throws OverflowException for
            // NaN, infinity or values outside the decimal range.
            MaterialDefault.Value = (decimal)((NumericParameter)parameter).DefaultValue;
            MaterialDefault.Min = (decimal)parameter.MinValue;
            MaterialDefault.Max = (decimal)parameter.MaxValue;
        }
    }
}
