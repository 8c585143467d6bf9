/*
 * Empty marker sent through the default Messenger when some node's children change.
 */
namespace WorkParamConfigToolWPF.ViewModel.ParameterHierarchicals {
	internal class ParameterChildrenChangedMessage {
	}
}
