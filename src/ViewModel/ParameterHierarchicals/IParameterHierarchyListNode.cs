namespace WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents parameter hierarchical node which is list container.
    /// </summary>
    public interface IParameterHierarchyListNode
    {
        /// <summary>
        /// Gets or sets selected item.
        /// </summary>
        IParameterHierarchyItemNode SelectedItem { get; set; }

        /// <summary>
        /// Gets collection of items.
        /// </summary>
        ObservableCollection<IParameterHierarchyItemNode> Items { get; }
    }
}
