/*
 * Builds one message text from translated headings and one line per restoration and per material;
 * an empty group adds no heading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DentalDB.Base.WorkParameters.Model;

namespace WorkParamConfigToolWPF.Utils
{
    public static class ErrorMessageHelper
    {
        /// <summary>
        /// Tells that a value cannot be removed, with the restorations and the materials (per
        /// restoration) that still use it.
        /// </summary>
        public static string GenerateValueInUseMessage(IEnumerable<WorkType> workTypes, IEnumerable<WorkDefinition> workDefinitions)
        {
            var message = new StringBuilder(ViewHelper.GetTranslation(TranslationKeys.VALUE_IS_IN_USE));
            if (workTypes.Any())
            {
                message.AppendLine().AppendLine(ViewHelper.GetTranslation(TranslationKeys.VALUE_IN_USE_WORK_TYPE_LIST));
                foreach (var workType in workTypes)
                    message.AppendLine(workType.GetOneLineDisplayName());
            }
            if (workDefinitions.Any())
            {
                message.AppendLine().AppendLine(ViewHelper.GetTranslation(TranslationKeys.VALUE_IN_USE_MATERIAL_LIST));
                // Each material line names its restoration too, e.g. "<material> (<restoration>)",
                // because a material can be listed once per work definition.
                foreach (var workDefinition in workDefinitions)
                    message.AppendLine(workDefinition.Material.FullName + " (" + workDefinition.WorkType.GetOneLineDisplayName() + ")");
            }
            // TrimEnd drops the line break after the last line; with both lists empty only the
            // VALUE_IS_IN_USE text remains.
            return message.ToString().TrimEnd();
        }
    }
}
