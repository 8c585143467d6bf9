/*
 * Decides whether a textual or dependent textual parameter is shown in colour by looking up its
 * entry in a parameter display manager and checking the entry's display mode. Three display modes
 * count as coloured, and every other mode counts as plain.
 */
using DentalDB.Base.WorkParameters.Model.Treatment;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;

namespace WorkParamConfigToolWPF.Services
{
    internal static class ParameterDisplayManagerExtensions
    {
        public static bool HasColorfulDisplayMode(this IParameterDisplayManager manager, TextualParameter parameter)
        {
            return IsColorful(manager.GetEntry(parameter).DisplayMode);
        }

        public static bool HasColorfulDisplayMode(this IParameterDisplayManager manager, DependentTextualParameter parameter)
        {
            return IsColorful(manager.GetEntry(parameter).DisplayMode);
        }
        
        private static bool IsColorful(this ParameterDisplayMode displayMode)
        {
            // Only these three modes count as coloured.
            return displayMode == ParameterDisplayMode.ColoredTextZirkonLabor || displayMode == ParameterDisplayMode.ColoredTextPMMALabor || displayMode == ParameterDisplayMode.ColoredText;
        }
    }
}
