/*
 * Builds and reads parameter value metadata from two inputs: a required module name and a
 * background brush. When neither is given, both builders return null instead of empty metadata.
 */
using DentalDB.Base.WorkParameters.Helpers;
using DentalDB.DentalObjects.Model.Shared;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using System.Windows.Media;

namespace WorkParamConfigToolWPF.Utils {
    static class ParameterValueMetadataHelper {

        public static ParameterValueMetadata EnsureMetadata(string requiredModule, Brush background) {
            var restrictions = string.IsNullOrEmpty(requiredModule)
                ? null
                : new ValueRestrictionGroup(new SingleModuleRestriction(requiredModule));

            var displayOptions = background != null
                ? new ValueDisplayOptions { Background = background }
                : null;

            if (restrictions == null && displayOptions == null) {
                return null;
            }

            return new ParameterValueMetadata(restrictions, displayOptions);
        }
        /// <summary>
        /// Reuses the existing instance and overwrites both parts. A missing module or brush
        /// therefore clears that part. When both are missing, null is returned and the existing
        /// instance is dropped.
        /// </summary>
        public static ParameterValueMetadata EnsureMetadata(ParameterValueMetadata existing, string requiredModule, Brush background) {
            var restrictions = string.IsNullOrEmpty(requiredModule)
                ? null
                : new ValueRestrictionGroup(new SingleModuleRestriction(requiredModule));

            var displayOptions = background != null
                ? new ValueDisplayOptions { Background = background }
                : null;

            if (restrictions == null && displayOptions == null) {
                return null;
            }

            var result = existing ?? new ParameterValueMetadata();
            result.DisplayOptions = displayOptions;
            result.Restrictions = restrictions;
            return result;
        }

        public static string GetRequiredModuleName(this ParameterValueMetadata metadata) {
            // Returns null when any link is null or the restriction is not a single-module one.
            return ((metadata?.Restrictions?.ModuleRestriction) as SingleModuleRestriction)?.ModuleName;
        }

        public static LinearGradientBrush GetBackgroundBrush(this ParameterValueMetadata metadata) {
            // Only a linear gradient is returned. A background of any other brush type gives null.
            return (metadata?.DisplayOptions?.Background) as LinearGradientBrush;
        }
    }
}
