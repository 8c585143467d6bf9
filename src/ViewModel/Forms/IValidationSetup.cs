namespace WorkParamConfigToolWPF.ViewModel.Forms
{
    using System;

    /// <summary>
    /// Provides validation setup.
    /// </summary>
    /// <typeparam name="T">Type on which setup is applied on.</typeparam>
    public interface IValidationSetup<T>
    {
        /// <summary>
        /// Add required validation setup which marks member as required.
        /// </summary>
        /// <param name="message">Message to be displayed when validation fails.</param>
        /// <param name="nullValues">Values which are treated as null across setup.</param>
        /// <returns>Validation setup instance on which method is called.</returns>
        IValidationSetup<T> Required(string message, T[] nullValues);

        /// <summary>
        /// Sets validation member which uses given callback to validate member.
        /// </summary>
        /// <param name="message">Message to be displayed when validation fails.</param>
        /// <param name="isValid">Callback to use to validate member.</param>
        /// <returns>Validation setup instance on which method is called.</returns>
        IValidationSetup<T> Validate(string message, Func<T, bool> isValid);
    }
}
