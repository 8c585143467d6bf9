/*
 * Sidebar contract: return the main area to its default content and clear selection.
 */
namespace WorkParamConfigToolWPF.ViewModel
{
    public interface ISidebarViewModelBase
    {
        void NavigateToDefaultMainContent();
        void ClearSelectedItem();
    }
}
