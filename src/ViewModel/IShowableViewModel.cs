/*
 * Declares a single Show call; without an access modifier the interface is internal.
 */
namespace WorkParamConfigToolWPF.ViewModel
{
    interface IShowableViewModel
    {
        void Show();
    }
}
