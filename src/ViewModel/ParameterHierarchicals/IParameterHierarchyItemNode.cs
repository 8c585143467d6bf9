namespace WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals
{
    /// <summary>
    /// Represents parameter hierarchical node which is list container.
    /// </summary>
    public interface IParameterHierarchyItemNode
    {
        /// <summary>
        /// Gets child list.
        /// </summary>
        IParameterHierarchyListNode ChildList { get; }

        /// <summary>
        /// Is item selected
        /// </summary>
        bool IsSelected { get; }
    }
}
