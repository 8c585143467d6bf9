/*
 * An empty MVVM Light message type, usable as a messenger payload.
 */
using GalaSoft.MvvmLight.Messaging;

namespace WorkParamConfigToolWPF.Utils
{
	public class NavigationHelper : MessageBase
	{
	}
}
