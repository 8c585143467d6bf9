using System.Collections.Generic;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;

namespace WorkParamConfigToolWPF.Services
{
    /// <summary>
    /// Keeps the display mode of each textual and dependent textual parameter.
    /// </summary>
    public interface IParameterDisplayManager
    {
        IParameterDisplayEntry GetEntry(TextualParameter parameter);

        IParameterDisplayEntry GetEntry(DependentTextualParameter parameter);

        /// <summary>Stores the entries and drops those of parameters not in the list.</summary>
        void SaveChanges(IEnumerable<string> allParameterNames);
    }

    /// <summary>
    /// The display mode of one parameter.
    /// </summary>
    public interface IParameterDisplayEntry
    {
        ParameterDisplayMode DisplayMode { get; }

        void Update(ParameterDisplayMode displayMode);

        void Delete();
    }
}
