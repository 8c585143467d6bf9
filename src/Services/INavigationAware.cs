namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// A main content that takes the arguments it was navigated to with.
    /// </summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(object args);
    }
}
