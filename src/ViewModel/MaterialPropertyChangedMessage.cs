/*
 * Carries one material property and what happened to it (added, changed or removed) as a Messenger
 * payload, which MaterialPropertiesViewModel sends after committing.
 */
using DentalDB.Base.WorkParameters.Model.Materials;

namespace WorkParamConfigToolWPF.ViewModel
{
    public class MaterialPropertyChangedMessage
    {
        public enum PropertyChangeKind
        {
            Added,
            Changed,
            Removed
        }
        public MaterialPropertyChangedMessage(MaterialProperty property, PropertyChangeKind changeKind)
        {
            Subject = property;
            ChangeKind = changeKind;
        }

        public MaterialProperty Subject { get; }
        public PropertyChangeKind ChangeKind { get; }
    }
}
