/*
 * Wraps one predicate with its error message. Validate returns null when the value passes and the
 * message when it fails; when skipNull is set, a null value counts as passing without being
 * checked.
 */
using System;

namespace WorkParamConfigToolWPF.ViewModel.Forms {
	class PropertyValidator<T> {
		private readonly string _message;
		private readonly Func<T,bool> _isValid;
		private readonly bool _skipNull;

		public PropertyValidator(string message, Func<T, bool> isValid, bool skipNull) {
			if (string.IsNullOrEmpty(message)) {
				throw new ArgumentNullException("message");
			}
			if (isValid == null) {
				throw new ArgumentNullException("isValid");
			}
			_message = message;
			_isValid = isValid;
			_skipNull = skipNull;
		}

		public string Validate(T value) {
			if (value == null && _skipNull) {
				return null;
			}
            return _isValid(value) ? null : _message;
		}
	}
}
