/*
 * Serves as placeholder main content with an empty headline; committing always succeeds and
 * reverting does nothing.
 */
namespace WorkParamConfigToolWPF.ViewModel
{
    class EmptyViewModel : MainContentViewModel
    {
        protected override bool CommitChanges()
        {
            return true;
        }

        protected override void RevertChanges()
        {
        }

        public override string Headline
        {
            get { return ""; }
        }
    }
}
