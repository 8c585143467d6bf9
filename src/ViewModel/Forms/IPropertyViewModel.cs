using System;
using System.Linq;

namespace WorkParamConfigToolWPF.ViewModel.Forms
{
    /// <summary>
    /// Defines view model for property view.
    /// </summary>
    interface IPropertyViewModel
    {
        /// <summary>
        /// Event raised when property value changes.
        /// </summary>
        event EventHandler<EventArgs> ValueChanged;

        /// <summary>
        /// Display name of property.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Underlying type of property.
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Indicates whether current value is not equal to value from where last value was taken.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Indicates validation status.
        /// </summary>
        string ValidationError { get; }

        /// <summary>
        /// Performs validation.
        /// </summary>
        void Validate();

        /// <summary>
        /// Commit changes.
        /// </summary>
        void Commit();

        /// <summary>
        /// Revert changes.
        /// </summary>
        void Revert();
    }
}
