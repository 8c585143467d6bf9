/*
 * Wraps one AParameter in a message whose concrete type tells whether it was changed, added or
 * deleted. The subclasses only forward to the base constructor.
 */
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;

namespace WorkParamConfigToolWPF.Services
{
    public abstract class ParameterEvent
    {
        protected ParameterEvent(AParameter parameter)
        {
            Parameter = parameter;
        }

        /// <summary>
        /// Assigned only by the constructor, and null is passed through unchecked.
        /// </summary>
        public AParameter Parameter { get; private set; }
    }

    public class ParameterChangedEvent : ParameterEvent
    {
        public ParameterChangedEvent(AParameter parameter) : base(parameter) { }
    }

    public class ParameterAddedEvent : ParameterEvent
    {
        public ParameterAddedEvent(AParameter parameter) : base(parameter) { }
    }

    public class ParameterDeletedEvent : ParameterEvent
    {
        public ParameterDeletedEvent(AParameter parameter) : base(parameter) { }
    }
}
