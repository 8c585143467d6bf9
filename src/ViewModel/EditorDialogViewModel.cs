/*
 * Builds editor dialogs whose fields are declared at runtime. Each call to Property registers a
 * typed property view model with optional required and custom validators. These are exposed to
 * data binding through dynamic member access and IDataErrorInfo. A value change raises a
 * notification under the property's name and recomputes CanSave, which is true only when nothing
 * has a validation error and something is dirty. Nested editor dialogs added through
 * AddNestedViewModel take part in both checks, and any property change they raise also recomputes
 * CanSave.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GalaSoft.MvvmLight;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.Forms;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class EditorDialogViewModel : DialogViewModel, IDataErrorInfo, IDynamicMetaObjectProvider, IEditorDialogViewModel, INotifyPropertyChanged
    {
        private readonly string _title;
        /// <summary>
        /// Stays null until the first nested dialog is added, which is why HasChanges and HasErrors
        /// test it for null.
        /// </summary>
        private List<IEditorDialogViewModel> _nestedDialogViewModels;

        /// <summary>
        /// Keyed by property name, this map drives error lookup, dirty and error checks, and the
        /// name-to-type map used for dynamic binding.
        /// </summary>
        private readonly Dictionary<string, IPropertyViewModel> _properties = new Dictionary<string, IPropertyViewModel>();

        public EditorDialogViewModel(string title)
        {
            _title = ViewHelper.GetTranslation(title);
        }

        public override string Title { get { return _title; } }

        public override IDialogControl DialogControl { set { } }

        public override bool ShowDefaultActions { get { return true; } }

        public bool HasChanges { get { return _properties.Values.Any(x => x.IsDirty) || (_nestedDialogViewModels != null && _nestedDialogViewModels.Any(x => x.HasChanges)); } }

        public bool HasErrors { get { return _properties.Values.Any(x => x.ValidationError != null) || (_nestedDialogViewModels != null && _nestedDialogViewModels.Any(x => x.HasErrors)); } }

        /// <summary>
        /// Validators from the setup callback are attached at construction. Validate runs once at
        /// registration, before any user input, so HasErrors can reflect the initial value.
        /// </summary>
        public IPropertyValue<T> Property<T>(string name, T initialValue = default(T), Action<IValidationSetup<T>> setup = null)
        {
            var validationSetup = new ValidationSetup<T>();
            setup?.Invoke(validationSetup);

            var propertyViewModel = new PropertyViewModel<T>(name, initialValue, validationSetup.GetValidators());
            propertyViewModel.ValueChanged += OnPropertyValueChanged;
            // Dictionary.Add throws on a name that is already registered, so each property name
            // can be declared only once per dialog.
            _properties.Add(propertyViewModel.Name, propertyViewModel);
            propertyViewModel.Validate();
            return propertyViewModel;
        }

        private class ValidationSetup<T> : IValidationSetup<T>
        {
            private PropertyValidator<T> _requiredValidator;
            private List<PropertyValidator<T>> _otherValidators;

            #region IValidationSetup

            /// <summary>
            /// A later call replaces any earlier required validator. With nullValues {0, -1}, a
            /// value of 0 fails and 5 passes; with none listed, null, 0 for numbers, or "" fail.
            /// </summary>
            IValidationSetup<T> IValidationSetup<T>.Required(string message, T[] nullValues)
            {
                _requiredValidator = new PropertyValidator<T>(
                    ViewHelper.GetTranslation(message),
                    // With no null values listed, the type's default and the empty text count as empty.
                    x => nullValues == null || nullValues.Length == 0 ? !Equals(x, default(T)) && !Equals(x, string.Empty) : Array.TrueForAll(nullValues, nullValue => !Equals(x, nullValue)),
                    false);
                return this;
            }

            IValidationSetup<T> IValidationSetup<T>.Validate(string message, Func<T, bool> isValid)
            {
                // Custom validators accumulate in call order and are never replaced.
                _otherValidators = _otherValidators ?? new List<PropertyValidator<T>>();
                _otherValidators.Add(new PropertyValidator<T>(ViewHelper.GetTranslation(message), isValid, true));
                return this;
            }

            #endregion

            /// <summary>
            /// Yields the required check first, then the custom checks in the order they were
            /// added.
            /// </summary>
            public IEnumerable<PropertyValidator<T>> GetValidators()
            {
                if (_requiredValidator != null)
                {
                    yield return _requiredValidator;
                }

                if (_otherValidators != null)
                {
                    foreach (var validator in _otherValidators)
                    {
                        yield return validator;
                    }
                }
            }
        }

        /// <summary>
        /// The cast needs the same T used in Property, otherwise it throws InvalidCastException; an
        /// unknown name throws from GetPropertyInternal.
        /// </summary>
        public T Get<T>(string propertyName) { return ((IPropertyValue<T>)GetPropertyInternal(propertyName)).Value; }
        public void Set<T>(string propertyName, T value) { ((PropertyViewModel<T>)GetPropertyInternal(propertyName)).Value = value; }

        #region IDataErrorInfo

        /// <summary>
        /// No object-level error is reported; all errors are per property through the indexer.
        /// </summary>
        public string Error { get { return null; } }

        public string this[string columnName]
        {
            get
            {
                // An unknown column name yields no error instead of throwing, so bindings to
                // ordinary members do not fail here.
                return _properties.TryGetValue(columnName, out var propertyViewModel) ? propertyViewModel.ValidationError : null;
            }
        }

        #endregion

        protected void AddNestedViewModel(IEditorDialogViewModel viewModel)
        {
            if (_nestedDialogViewModels == null) { _nestedDialogViewModels = new List<IEditorDialogViewModel>(); }
            _nestedDialogViewModels.Add(viewModel);
            // Any property change on the nested model, not only value changes, triggers the
            // recomputation.
            viewModel.PropertyChanged += (s, e) => UpdateCanSave();
        }

        private void OnPropertyValueChanged(object sender, EventArgs args)
        {
            var propertyViewModel = (IPropertyViewModel)sender;
            // Raising under the property's own name refreshes bindings to the matching dynamic
            // member.
            RaisePropertyChanged(propertyViewModel.Name);
            UpdateCanSave();
        }

        private IPropertyViewModel GetPropertyInternal(string propertyName)
        {
            IPropertyViewModel property;
            if (_properties.TryGetValue(propertyName, out property))
            {
                return property;
            }
            else
            {
                throw new Exception($"Property '{propertyName}' not found in ViewModel");
            }
        }

        private void UpdateCanSave()
        {
            // Example: one dirty field and no errors gives true; adding one failing validator, or
            // having nothing dirty, gives false.
            CanSave = !HasErrors && HasChanges;
        }

        #region IDynamicMetaObjectProvider

        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter)
        {
            // The name-to-type map is copied when the meta object is built, so binding sees only
            // the properties registered by then.
            return new MetaObject(parameter, this,
                _properties.ToDictionary(x => x.Key, x => x.Value.Type));
        }

        private class MetaObject : DynamicMetaObject
        {
            private readonly IDictionary<string, Type> _viewModelPropertyTypes;

            public MetaObject(Expression expression, object value, IDictionary<string, Type> viewModelPropertyTypes)
                : base(expression, BindingRestrictions.Empty, value)
            {
                _viewModelPropertyTypes = viewModelPropertyTypes;
            }

            /// <summary>
            /// Emits a call to Get&lt;T&gt; with T taken from the registered type, then converts
            /// the result to the binder's return type. An unregistered name throws
            /// KeyNotFoundException from the map. The type restriction lets the rule be reused for
            /// other instances of the same runtime type.
            /// </summary>
            public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
            {
                var nameArgument = Expression.Constant(binder.Name);
                var methodInfo = typeof(EditorDialogViewModel)
                    .GetMethod(nameof(Get))
                    .MakeGenericMethod(_viewModelPropertyTypes[binder.Name]);

                return new DynamicMetaObject(
                    Expression.Convert(Expression.Call(Expression.Convert(Expression, LimitType), methodInfo, new[] { nameArgument }), binder.ReturnType),
                    BindingRestrictions.GetTypeRestriction(Expression, LimitType));
            }

            public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
            {
                var nameArgument = Expression.Constant(binder.Name);
                // The incoming value is converted to the registered type, so Set<T> receives
                // exactly the T its cast expects.
                var val = Expression.Convert(value.Expression, _viewModelPropertyTypes[binder.Name]);

                var methodInfo = typeof(EditorDialogViewModel)
                    .GetMethod(nameof(Set))
                    .MakeGenericMethod(_viewModelPropertyTypes[binder.Name]);

                var restrictions = BindingRestrictions.GetTypeRestriction(Expression, LimitType);

                var call = Expression.Call(Expression.Convert(Expression, LimitType), methodInfo,
                    new Expression[] { nameArgument, val });

                // The block ends with a default object because the set binding's result expression
                // is typed object.
                var result = Expression.Block(call, Expression.Default(typeof(object)));
                return new DynamicMetaObject(result, restrictions);
            }

            private Type GetPropertyType(string name)
            {
                Type t;
                if (_viewModelPropertyTypes.TryGetValue(name, out t))
                {
                    return t;
                }
                else
                {
                    throw new Exception($"Property '{name}' not found in ViewModel");
                }
            }
        }

        #endregion
    }

}
