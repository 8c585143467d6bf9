/*
 * Helpers that flatten a work type's name to one line and order work types by the configured sort
 * mode.
 */
using DentalDB;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.DentalObjects.Utils.Comparer;
using System.Collections.Generic;
using System.Linq;
namespace WorkParamConfigToolWPF.Utils
{
    public static class WorkTypeExtensions
    {
        public static string GetOneLineDisplayName(this WorkType workType)
        {
            // CRLF is replaced before lone LF, so "a\r\nb" becomes "a b" and leaves no stray
            // carriage return.
            return workType.WorkName.Replace("\r\n", " ").Replace("\n", " ");
        }

        public static IEnumerable<WorkType> Sort(this IEnumerable<WorkType> workTypes)
        {
            // The setting is read on each call, and each call builds a new comparer from
            // worktype.sort in the config directory.
            if (Config.ApplicationSettings.WorkTypeSortOrder == WorkTypeSortOrder.UserDefined)
                return workTypes.OrderBy(x => x, new WorkTypeCustomSort(Config.ApplicationSettings.ConfigDir + "\\worktype.sort"));
            if (Config.ApplicationSettings.WorkTypeSortOrder == WorkTypeSortOrder.OptAlphabetically)
                return workTypes.OrderBy(x => x.WorkName);
            // Any other sort mode keeps the input order.
            return workTypes;
        }

    }

}
