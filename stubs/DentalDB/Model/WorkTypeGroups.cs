// Stand-in for the DentalDB library's work type groups, written from this program's calls: the
// groups in which work types are offered for selection, read from a file of this form:
//   <WorkTypeGroups DefaultGroupId="DentalDB.WorkTypeGroup.Other">
//     <WorkTypeGroup Id="DentalDB.WorkTypeGroup.Crowns">
//       <WorkType>Crown</WorkType>
//     </WorkTypeGroup>
//   </WorkTypeGroups>
// Ids are translation keys. DefaultGroupId names the group of the work types in no group.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DentalDB.Base.WorkParameters.Model
{
    public class WorkTypeGroupDefinition
    {
        public string Id { get; set; }

        /// <summary>The ShortNames of the group's work types.</summary>
        public List<string> WorkTypeList { get; set; } = new List<string>();
    }

    public class WorkTypeGroupDefinitionList
    {
        private const string DefaultGroupIdDefault = "DentalDB.WorkTypeGroup.Other";

        public List<WorkTypeGroupDefinition> WorkTypeGroupList { get; private set; } = new List<WorkTypeGroupDefinition>();

        public string DefaultGroupId { get; private set; } = DefaultGroupIdDefault;

        /// <summary>Reads the groups from the file; a missing file gives no groups. A malformed file throws InvalidDataException.</summary>
        public static WorkTypeGroupDefinitionList LoadFromFile(string fileName)
        {
            var result = new WorkTypeGroupDefinitionList();
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return result;
            }
            XElement root;
            try
            {
                root = XDocument.Load(fileName).Root;
            }
            catch (Exception e)
            {
                throw new InvalidDataException("Cannot read the work type groups file " + fileName + ": " + e.Message, e);
            }
            if (root == null || root.Name.LocalName != "WorkTypeGroups")
            {
                throw new InvalidDataException("Not a work type groups file: " + fileName);
            }
            result.DefaultGroupId = (string)root.Attribute("DefaultGroupId") ?? DefaultGroupIdDefault;
            result.WorkTypeGroupList = root.Elements("WorkTypeGroup")
                .Select(g => new WorkTypeGroupDefinition
                {
                    Id = (string)g.Attribute("Id") ?? "",
                    WorkTypeList = g.Elements("WorkType").Select(w => w.Value.Trim()).Where(w => w.Length > 0).ToList()
                })
                .ToList();
            return result;
        }
    }
}
