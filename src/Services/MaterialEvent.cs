/*
 * Wraps one Material in a message whose concrete type tells what happened to it: changed, added or
 * deleted. The subclasses add nothing, so a receiver tells them apart only by type.
 */
using DentalDB.Base.WorkParameters.Model.Materials;

namespace WorkParamConfigToolWPF.Services
{
    public abstract class MaterialEvent
    {
        protected MaterialEvent(Material material)
        {
            Material = material;
        }

        /// <summary>
        /// Assigned only by the constructor, and null is passed through unchecked.
        /// </summary>
        public Material Material { get; private set; }
    }

    public class MaterialChangedEvent : MaterialEvent
    {
        public MaterialChangedEvent(Material material) : base(material)
        {
        }
    }

    public class MaterialAddedEvent : MaterialEvent
    {
        public MaterialAddedEvent(Material material) : base(material)
        {
        }
    }

    public class MaterialDeletedEvent : MaterialEvent
    {
        public MaterialDeletedEvent(Material material) : base(material)
        {
        }
    }
}
