/*
 * Lets callers pass several "empty" values for a Required check as separate arguments.
 */
namespace WorkParamConfigToolWPF.ViewModel.Forms {
	internal static class ValidationSetupExtensions {
		public static IValidationSetup<T> Required<T>(this IValidationSetup<T> setup, string message, params T[] nullValues) {
			return setup.Required(message, nullValues);
		}
	}
}
