/*
 * Base for main content panes: each supplies a headline, and by default an empty placeholder for
 * title bar and headline extras.
 */
namespace WorkParamConfigToolWPF.ViewModel
{
    public abstract class MainContentViewModel : RevertibleChangeTrackingViewModel
    {
        public abstract string Headline { get; }
        public virtual object CustomTitleBarContent { get => new EmptyCustomBar(); }
        public virtual object AdditionalHeadlineContent { get => new EmptyCustomBar(); }
    }

    public class EmptyCustomBar {}
}
