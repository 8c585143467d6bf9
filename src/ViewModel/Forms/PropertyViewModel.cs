/*
 * Holds one editable form value with a copy of its original, so callers can track dirtiness,
 * commit and revert. Its validators run again whenever the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkParamConfigToolWPF.ViewModel.Forms {
	internal class PropertyViewModel<T> : IPropertyViewModel, IPropertyValue<T> {
		private readonly string _name;
		private readonly IEnumerable<PropertyValidator<T>> _validators;
		private T _value;
		private T _originalValue;

		public event EventHandler<EventArgs> ValueChanged;

		public PropertyViewModel(string name, T initialValue, IEnumerable<PropertyValidator<T>> validators) {
			if (string.IsNullOrEmpty("name")) {
				throw new ArgumentException("Name can't be empty", "name");
			}
			_name = name;
			_value = _originalValue = initialValue;
			// Copies the validators into a new list, so later changes to the caller's sequence
			// don't affect them; null means no validation.
			_validators = (validators == null) ? Enumerable.Empty<PropertyValidator<T>>() : new List<PropertyValidator<T>>(validators);
		}

		public string Name {
			get {
				return _name;
			}
		}

		public Type Type {
			get {
				return typeof(T);
			}
		}

		public T Value {
			get {
				return _value;
			}
			set {
                // Equals(object, object) compares values and handles nulls, so setting an equal
                // value triggers neither validation nor ValueChanged.
                if (!Equals(_value, value)) {
					_value = value;
					Validate();
					OnValueChanged();
				}
			}
		}

		public bool IsDirty {
			get {
                return !Equals(_value, _originalValue);
			}
		}

		public string ValidationError {
			get; private set;
		}

		public void Commit() {
			_originalValue = Value;
		}

		public void Revert() {
			// Goes through the Value setter, so a revert revalidates and raises ValueChanged only
			// when the value differs from the original.
			Value = _originalValue;
		}

		public void Validate() {
			// Validators run in order and the first error stops the loop. When all pass,
			// ValidationError ends as the last validator's null; with no validators it keeps its
			// previous value.
			foreach (var validator in _validators) {
				ValidationError = validator.Validate(_value);
				if (!string.IsNullOrEmpty(ValidationError)) {
					break;
				}
			}
		}

		private void OnValueChanged() {
			var handler = ValueChanged;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}
	}
}
