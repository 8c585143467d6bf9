/*
 * Exposes a read-only value; out T makes it covariant for reference types, so an
 * IPropertyValue<string> can be passed where an IPropertyValue<object> is expected.
 */
namespace WorkParamConfigToolWPF.ViewModel.Forms
{
    public interface IPropertyValue<out T>
    {
        T Value { get; }
    }
}
