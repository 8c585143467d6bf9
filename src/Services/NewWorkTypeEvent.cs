/*
 * Two unrelated messages that each carry one WorkType; they share no base class, so a receiver
 * tells them apart only by type.
 */
using DentalDB.Base.WorkParameters.Model;

namespace WorkParamConfigToolWPF.Services
{
    internal class NewWorkTypeEvent
    {
        public NewWorkTypeEvent(WorkType theNewWorkType)
        {
            WorkType = theNewWorkType;
        }

        /// <summary>
        /// Set only by the constructor, so the carried work type stays fixed once the message
        /// exists.
        /// </summary>
        public WorkType WorkType { get; private set; }
    }

    /// <summary>
    /// Message carrying a saved work type that already existed.
    /// </summary>
    internal class WorkTypeChangedEvent
    {
        public WorkTypeChangedEvent(WorkType theChangedWorkType)
        {
            WorkType = theChangedWorkType;
        }

        public WorkType WorkType { get; private set; }
    }
}
