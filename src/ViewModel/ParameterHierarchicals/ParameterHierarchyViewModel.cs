/*
 * Shows the hierarchy as columns, with the first holding the root list. Each SelectedItem
 * broadcast from a column trims the columns to its right. When an item is selected, that item's
 * child list appears in the next column.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals {
	public class ParameterHierarchyViewModel : ViewModelBase {
		
		public ParameterHierarchyViewModel(IParameterHierarchyListNode root = null) {
			Nodes = new ObservableCollection<ListNodeContainer>();
			// The true flag also delivers derived message types, such as the
			// PropertyChangedMessage<T> that SelectedItem broadcasts.
			Messenger.Default.Register<PropertyChangedMessageBase>(this, true, OnPropertyChanged);
			if (root != null) {
				Nodes.Add(new ListNodeContainer() {
					ListNode = root
				});
			}
		}

		public ObservableCollection<ListNodeContainer> Nodes {
			get; private set;
		}

		public void Reset(IParameterHierarchyListNode root) {
			if (root != null) {
				// Keeps the first container and only swaps its node, dropping every later column.
				if (Nodes.Any()) {
					while (Nodes.Count > 1) {
						Nodes.RemoveAt(1);
					}
					Nodes[0].ListNode = root;
				} else {
					Nodes.Add(new ListNodeContainer() {
						ListNode = root
					});
				}
			} else {
				Nodes.Clear();
			}
		}

		private void OnPropertyChanged(PropertyChangedMessageBase message) {
			ParameterHierarchyListNode sender = message.Sender as ParameterHierarchyListNode;
			if (sender != null) {
				if (message.PropertyName == "SelectedItem") {
					ListNodeContainer container = Nodes.SingleOrDefault(c => c.ListNode==sender);
					if (container != null) {
						int nextColumnIndex= Nodes.IndexOf(container) + 1;
						bool hasChildren = sender.SelectedItem != null;
						// Keeps one column after the sender when an item is selected. For example,
						// with 4 columns and the sender at index 1, one column is removed when
						// there is a selection and two when there is none.
						int itemsToRemoveCount = Nodes.Count - nextColumnIndex - (hasChildren ? 1 : 0);
						for (int i=0; i < itemsToRemoveCount; i++) {
							Nodes.RemoveAt(Nodes.Count - 1);
						}
						if (hasChildren) {
							var childList = sender.SelectedItem.ChildList;
							if (Nodes.Count <= nextColumnIndex) {
								Nodes.Add(new ListNodeContainer());
							}
							Nodes[Nodes.Count - 1].ListNode = childList;
							// Clears any earlier selection left in the reused child column.
							childList.SelectedItem = null;
						}
					}
				}
			}
		}
	}
}
