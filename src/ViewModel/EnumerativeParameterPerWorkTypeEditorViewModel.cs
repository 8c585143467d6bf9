/*
 * Specialises the per-work-type parameter editor for enumerative numeric parameters, whose double
 * values come from a fixed list. These overrides read each work type's stored value and the
 * material-wide default through the business object service. They also build one value editor per
 * work type and one for the material default. Every editor built here receives the parameter's
 * list of allowed values and no context actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class EnumerativeParameterPerWorkTypeEditorViewModel : ParameterPerWorkTypeEditorViewModel<
        NumericParameterEnumerative,
        double,
        EnumerativeParameterValueViewModel>
    {
        public EnumerativeParameterPerWorkTypeEditorViewModel(List<WorkType> allWorkTypes, Material material, NumericParameterEnumerative parameter, IUserInteractionService userInteractionService, BusinessObjectService businessObjectService)
            : base(allWorkTypes, material, parameter, userInteractionService, businessObjectService)
        {
        }

        protected override double GetWorkDefinitionParameterValue(Material material, WorkType workType, NumericParameterEnumerative parameter, BusinessObjectService businessObjectService)
        {
            return businessObjectService.GetWorkDefinitionParameterValue(material, workType, parameter);
        }

        protected override double GetDefault(Material material, List<WorkType> applicableWorkTypes, NumericParameterEnumerative parameter, BusinessObjectService businessObjectService)
        {
            return businessObjectService.GetEnumerativeMaterialParameterDefault(material, applicableWorkTypes, parameter);
        }

        /// <summary>
        /// The work type image is tinted with a colour looked up by its short name. The initial
        /// value comes from the enumerative lookup, and it must appear in parameter.Values, because
        /// the value editor's constructor uses First and throws InvalidOperationException
        /// otherwise.
        /// </summary>
        protected override EnumerativeParameterValueViewModel CreateValueEditor(WorkType workType, Material material, NumericParameterEnumerative parameter, BusinessObjectService businessObjectService)
        {
            return new EnumerativeParameterValueViewModel(
                new WorkTypeImageViewModel(workType.Image, new SolidColorBrush(DentalConfig.ConfigBase.ColorParams.GetColorWPF(workType.ShortName))),
                workType.GetOneLineDisplayName(),
                businessObjectService.GetEnumerativeWorkDefinitionParameterValue(material, workType, parameter),
                parameter.Values,
                Enumerable.Empty<Tuple<string, GalaSoft.MvvmLight.Command.RelayCommand>>());
        }

        /// <summary>
        /// Same rule as the per-work-type editors: value must match an entry of parameter.Values or
        /// construction throws.
        /// </summary>
        protected override EnumerativeParameterValueViewModel CreateMaterialDefaultViewModel(System.Windows.Media.ImageSource image, string name, double value, NumericParameterEnumerative parameter)
                {
                    return new EnumerativeParameterValueViewModel(new MaterialDefaultImageViewModel(image), name, value, parameter.Values, Enumerable.Empty<Tuple<string, GalaSoft.MvvmLight.Command.RelayCommand>>());
                }

        protected override void ResetMaterialDefaultToParameterDefault(NumericParameterEnumerative parameter)
        {
            // The editor's setter swaps the assigned object for the entry of PossibleValues with
            // the same numeric value, so a default missing from the list throws.
            MaterialDefault.Value = parameter.DefaultValueObject;
        }
    }
}
