using DentalDB.Base.WorkParameters.Model;

namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// Message carrying a newly created work type.
    /// </summary>
    internal class NewWorkTypeEvent
    {
        public NewWorkTypeEvent(WorkType theNewWorkType)
        {
            WorkType = theNewWorkType;
        }

        public WorkType WorkType { get; private set; }
    }
}
