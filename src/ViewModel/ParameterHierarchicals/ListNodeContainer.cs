/*
 * One column slot of the hierarchy view; its list node can be swapped in place, with change
 * notification through MvvmLight's Set.
 */
using GalaSoft.MvvmLight;

namespace WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals {
    public class ListNodeContainer : ViewModelBase {
        private IParameterHierarchyListNode _listNode;
        public IParameterHierarchyListNode ListNode {
            get {
                return _listNode;
            }
            set {
                Set(() => ListNode, ref _listNode, value);
            }
        }
    }
}
