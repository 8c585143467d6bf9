/*
 * Carries no data; with no members, only its type conveys anything.
 */
namespace WorkParamConfigToolWPF.ViewModel;

public class ChildAddedOrRemovedMessage
{
    public ChildAddedOrRemovedMessage()
    {
    }
}
