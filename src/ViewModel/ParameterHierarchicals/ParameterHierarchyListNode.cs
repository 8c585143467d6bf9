/*
 * Base for one column of the hierarchy. Every change to Items broadcasts
 * ParameterChildrenChangedMessage, and SelectedItem changes are broadcast as well, so the
 * hierarchy view can open the selected item's children.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals {
	public abstract class ParameterHierarchyListNode : ViewModelBase, IParameterHierarchyListNode {
		private IParameterHierarchyItemNode _selectedItem;

		protected ParameterHierarchyListNode(IEnumerable<IParameterHierarchyItemNode> items) {
			Items = new ObservableCollection<IParameterHierarchyItemNode>(items.ToList());
			Items.CollectionChanged += (sender, args) => Messenger.Default.Send(new ParameterChildrenChangedMessage());
		}

		public ObservableCollection<IParameterHierarchyItemNode> Items {
			get; private set;
		}

		public IParameterHierarchyItemNode SelectedItem {
			get {
				return _selectedItem;
			}
			set {
				// broadcast: true also sends a PropertyChangedMessage through the default
				// Messenger.
				Set(() => SelectedItem, ref _selectedItem, value, broadcast: true);
			}
		}

		protected void DeleteItem(IParameterHierarchyItemNode item) {
			var itemIndex = Items.IndexOf(item);
			// Moves the selection to a neighbour before removing the item: the next one, or the
			// previous one when the item is last. For example, deleting index 2 of 3 selects index
			// 1, and deleting the only item clears the selection.
			SelectedItem = Items.Count > 1 ? Items[itemIndex == Items.Count - 1 ? itemIndex - 1 : itemIndex + 1] : null;
			Items.Remove(item);
		}

		protected List<T> SelectedItems<T>(T commandArg) where T : IParameterHierarchyItemNode {
			// When commandArg is among the checked items, the command acts on all of them;
			// otherwise it acts on commandArg alone.
			var retVal = Items.Where(x => x.IsSelected).Cast<T>().ToList();
			if (!retVal.Contains(commandArg)) {
				retVal.Clear();
				retVal.Add(commandArg);
			}
			return retVal;
		}
	}
}
