/*
 * Wraps the data-access layer for a work-parameter configuration tool. Materials, work types and
 * parameters are read and written through Helper.DAOFactory, and the methods that save or delete a
 * single material, work type or parameter announce the change on the default MvvmLight messenger.
 * A work definition links a work type to a material and holds per-material parameter values.
 * Copying or deleting a material or parameter therefore walks all work types and updates their
 * definitions before the event is sent. A material's default parameter value is the most frequent
 * value among the given work types. Work-type groups come from a file read once, when the service
 * is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.DataAccess.Model;
using DentalGUIHelper;
using DentalConfig;
using GalaSoft.MvvmLight.Messaging;
using DentalDB.DentalObjects.Utils;
using WorkParamConfigToolWPF.Utils;

namespace WorkParamConfigToolWPF.Services
{
    public class BusinessObjectService
    {
        /// <summary>
        /// Loaded once in the constructor and never reloaded, so GetWorkTypeGroups reflects the
        /// file as it was when this service was created.
        /// </summary>
        private readonly WorkTypeGroupDefinitionList _workTypeGroups;

        public BusinessObjectService()
        {
            _workTypeGroups = WorkTypeGroupDefinitionList.LoadFromFile(Config.ApplicationSettings.WorkTypeGroupDefFileFullName);
        }

        /// <summary>
        /// Returns false with errorMessage set when input is invalid, the new name is taken, or a
        /// clone fails; errorMessage is cleared only after validation passes. The copy is saved
        /// under newShortName first, and each work type is then saved as soon as its cloned
        /// definition is added. The added event is sent only after every work type has been
        /// processed.
        /// </summary>
        public bool CopyMaterial(Material sourceMaterial, string newShortName, ref string errorMessage)
        {
            // A null or empty new name, a missing source name or no DAO factory ends the call
            // before anything is written.
            if (string.IsNullOrEmpty(newShortName) || sourceMaterial == null || sourceMaterial.ShortName == null || Helper.DAOFactory == null)
            {
                errorMessage = string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.InvalidData"], newShortName);
                return false;
            }

            using (new HourGlassHolder())
            {
                errorMessage = "";

                var materialDao = Helper.DAOFactory.MaterialDAO;
                // The name must be free in the material table, otherwise Save would write to the
                // existing material of that name.
                if (materialDao.GetItem(newShortName) != null)
                {
                    errorMessage = string.Format(ConfigBase.Translation["WorkParamConfigToolWPF.MaterialExists"], newShortName);
                    return false;
                }

                // The material is reloaded from the DAO by its short name rather than taken from
                // sourceMaterial, then renamed before saving.
                var newMaterial = materialDao.GetItem(sourceMaterial.ShortName);
                newMaterial.ShortName = newShortName;

                materialDao.Save(newMaterial);

                var workTypeDao = Helper.DAOFactory.WorkTypeDAO;
                foreach (var workType in workTypeDao.GetItems())
                {
                    // Work types with no definition for the source material are skipped, so the
                    // copy only appears where the source was used.
                    var sourceWorkDefinition = workType.GetWorkDefinition(sourceMaterial.ShortName);

                    if (sourceWorkDefinition != null)
                    {
                        var copyResult = Helper.Clone(sourceWorkDefinition);

                        // A failed clone returns early. The material and the work definitions saved
                        // before this point are removed again, and no MaterialAddedEvent is sent.
                        if (!copyResult.Success)
                        {
                            errorMessage = ConfigBase.Translation.StringFormat("WorkParamConfigToolWPF.Material.CopyFailed", copyResult.GetErrorMessage());
                            DeleteWorkDefinitionsByMaterial(newShortName);
                            materialDao.DeleteItem(newMaterial);
                            return false;
                        }

                        var newWorkDefinition = copyResult.Result;
                        // The clone still points at the source material until it is reassigned
                        // here; without this the work type would hold two definitions for the same
                        // material.
                        newWorkDefinition.Material = newMaterial;
                        workType.UsedMaterials.Add(newWorkDefinition);

                        workTypeDao.Save(workType);
                    }
                }

                Messenger.Default.Send(new MaterialAddedEvent(newMaterial));
            }

            return true;
        }

        /// <summary>
        /// Definitions are removed from all work types before the material row is deleted, and the
        /// sort order is updated last. The delete call receives a new Material that carries only
        /// the short name, while the event carries the caller's object.
        /// </summary>
        public void DeleteMaterial(Material material)
        {
            DeleteWorkDefinitionsByMaterial(material.ShortName);
            Helper.DAOFactory.MaterialDAO.DeleteItem(new Material { ShortName = material.ShortName });
            DeleteMaterialFromSortOrder(material.ShortName);

            Messenger.Default.Send(new MaterialDeletedEvent(material));
        }

        private void DeleteMaterialFromSortOrder(string materialShortName)
        {
            // The sort order is read, edited and written back as a whole; a name that is not in
            // the list leaves it unchanged.
            var sortOrder = WorkParamsInfo.Default.GetMaterialSortOrder();
            sortOrder.Remove(materialShortName);
            WorkParamsInfo.Default.SetMaterialSortOrder(sortOrder);
        }

        /// <summary>
        /// Only the first definition matching the short name is removed from each work type. All
        /// work types are saved in one call, including those that did not change.
        /// </summary>
        private void DeleteWorkDefinitionsByMaterial(string materialShortName)
        {
            var workTypeDao = Helper.DAOFactory.WorkTypeDAO;
            IList<WorkType> workTypes = workTypeDao.GetItems();

            foreach (var workType in workTypes)
            {
                var workDefinition = workType.UsedMaterials.FirstOrDefault(wd => wd.Material.ShortName == materialShortName);
                if (workDefinition != null)
                {
                    workType.UsedMaterials.Remove(workDefinition);
                }
            }

            workTypeDao.Save(workTypes);
        }

        /// <summary>
        /// Save a work type and send a NewWorkTypeEvent if the worktype is new, else a WorkTypeChangedEvent
        /// </summary>
        ///
        /// <param name="workType">The work type to be saved</param>
        /// <param name="isNewWorkType">Set to true or false to avoid database check (this saves time, don't use if not needed)</param>
        public void SaveWorkType(WorkType workType, bool? isNewWorkType = null)
        {
            var workTypeDao = Helper.DAOFactory.WorkTypeDAO;
            // When the caller passes no flag, the lookup must run before Save, because after
            // saving the work type would always be found and would be reported as changed.
            var isNew = isNewWorkType ?? workTypeDao.GetItem(workType.ShortName) == null;

            workTypeDao.Save(workType);

            if (isNew)
            {
                Messenger.Default.Send(new NewWorkTypeEvent(workType));
            }
            else
            {
                Messenger.Default.Send(new WorkTypeChangedEvent(workType));
            }
        }

        /// <summary>
        /// Adds or updates a material, also sends according messages
        /// </summary>
        /// <param name="material">The material to be saved</param>
        public void SaveMaterial(Material material)
        {
            var materialDAO = Helper.DAOFactory.MaterialDAO;

            // Checked before Save for the same reason as in SaveWorkType: afterwards the material
            // always exists. An existing material yields MaterialChangedEvent, a new one
            // MaterialAddedEvent.
            var isChanged = materialDAO.GetItem(material.ShortName) != null;

            materialDAO.Save(material);

            if (isChanged)
            {
                Messenger.Default.Send(new MaterialChangedEvent(material));
            }
            else
            {
                Messenger.Default.Send(new MaterialAddedEvent(material));
            }
        }

        /// <summary>
        /// Deferred LINQ: allWorkTypes is filtered only when the result is enumerated. A work type
        /// qualifies when it has a work definition for the material and lists a parameter with the
        /// same short name in any of its three parameter lists.
        /// </summary>
        public IEnumerable<WorkType> GetApplicableWorkTypes<T>(IList<WorkType> allWorkTypes, Material material, T parameter) where T : AParameter
        {
            return allWorkTypes.Where(wt =>
            {
                var wd = wt.GetWorkDefinition(material);
                if (wd != null)
                {
                    return wt.NumericWorkTypeParameters.Any(p => p.Parameter.ShortName == parameter.ShortName) ||
                           wt.NumericEnumWorkTypeParameters.Any(p => p.Parameter.ShortName == parameter.ShortName) ||
                           wt.TextualWorkTypeParameters.Any(p => p.Parameter.ShortName == parameter.ShortName);
                }
                return false;
            });
        }

        public IEnumerable<NumericParameterRanged> GetNumericWorkParameters(Material material)
        {
            return GetWorkParametersOfType<NumericWorkTypeParameter, NumericParameterRanged, double, double?>(material, wt => wt.NumericWorkTypeParameters);
        }

        public IEnumerable<NumericParameterEnumerative> GetEnumerativeWorkParameters(Material material)
        {
            return GetWorkParametersOfType<NumericEnumWorkTypeParameter, NumericParameterEnumerative, DoubleEnumValue, DoubleEnumValue>(material, wt => wt.NumericEnumWorkTypeParameters);
        }

        public IEnumerable<TextualParameter> GetTextualWorkParameters(Material material)
        {
            return GetWorkParametersOfType<TextualWorkTypeParameter, TextualParameter, ParamTextValue, ParamTextValue>(material, wt => wt.TextualWorkTypeParameters);
        }

        /// <summary>
        /// Loads every work type from the DAO and keeps those with a definition whose material
        /// short name matches. accessor picks one of the three parameter lists, and the lists are
        /// flattened. Distinct uses the parameter type's own equality, so a parameter shared by
        /// several work types appears once when the instances compare equal.
        /// </summary>
        private IEnumerable<TParameter> GetWorkParametersOfType<T, TParameter, TValue, TNullableValue>(Material material, Func<WorkType, IEnumerable<T>> accessor) where T : AWorkTypeParameter<TParameter, TValue, TNullableValue> where TParameter : AParameter
        {
            return Helper.DAOFactory.WorkTypeDAO.GetItems()
                         .Where(wt => wt.UsedMaterials.Any(wd => wd.Material.ShortName == material.ShortName))
                         .SelectMany(accessor)
                         .Select(p => p.Parameter)
                         .Distinct();
        }

        public double GetEnumerativeWorkDefinitionParameterValue(Material material, WorkType workType, NumericParameterEnumerative parameter)
        {
            // Reads only the work definition's own value. Unlike the ranged variant below, there
            // is no fallback to the work type or to the parameter default.
            return workType.GetWorkDefinition(material).FindNumericEnumParameter(parameter).Value.Value;
        }

        public string GetTextualWorkDefinitionParameterValue(Material material, WorkType workType, TextualParameter parameter)
        {
            return workType.GetWorkDefinition(material).FindTextualParameter(parameter).Value.ShortName;
        }

        public void SaveWorkTypes(IList<WorkType> workTypes)
        {
            Helper.DAOFactory.WorkTypeDAO.Save(workTypes);
        }

        public WorkTypeParameterBase GetWorkDefinitionParameter(WorkType workType, Material material, AParameter parameter)
        {
            // The enumerative test comes before the NumericParameter test, so an object matching
            // both is sent to the enumerative overload. Each call passes a statically typed
            // variable and so resolves to a typed overload rather than to this method again.
            if (parameter is NumericParameterEnumerative numericParameterEnumerative)
            {
                return GetWorkDefinitionParameter(workType, material, numericParameterEnumerative);
            }
            if (parameter is NumericParameter numericParameter)
            {
                return GetWorkDefinitionParameter(workType, material, numericParameter);
            }
            if (parameter is TextualParameter textualParameter)
            {
                return GetWorkDefinitionParameter(workType, material, textualParameter);
            }
            throw new NotImplementedException("Unknown Parameter type");
        }

        public NumericWorkTypeParameter GetWorkDefinitionParameter(WorkType workType, Material material, NumericParameter parameter)
        {
            return FindWorkDefinition(workType, material).GetNumericParameter(parameter);
        }

        public NumericEnumWorkTypeParameter GetWorkDefinitionParameter(WorkType workType, Material material, NumericParameterEnumerative parameter)
        {
            return FindWorkDefinition(workType, material).GetNumericEnumParameter(parameter);
        }

        public TextualWorkTypeParameter GetWorkDefinitionParameter(WorkType workType, Material material, TextualParameter parameter)
        {
            return FindWorkDefinition(workType, material).GetTextualParameter(parameter);
        }

        public WorkDefinition FindWorkDefinition(WorkType workType, Material material)
        {
            // Single throws when the work type has no definition for the material, or more than
            // one, matched by short name.
            return workType.UsedMaterials.Single(um => um.Material.ShortName == material.ShortName);
        }

        /// <summary>
        /// Work types named in no group from the file are collected into one extra group with the
        /// file's default group id. For example, with a single group listing A and B and work types
        /// A, B and C, the result is that group plus a default group holding C. When nothing is
        /// ungrouped, the loaded list itself is returned rather than a new list.
        /// </summary>
        public List<WorkTypeGroupDefinition> GetWorkTypeGroups(IList<WorkType> allWorkTypes)
        {
            var ungroupedWorkTypes = allWorkTypes.Where(wt => !_workTypeGroups.WorkTypeGroupList.Any(wtg => wtg.WorkTypeList.Contains(wt.ShortName))).Select(wt => wt.ShortName).ToList();
            if (ungroupedWorkTypes.Count > 0)
            {
                return _workTypeGroups.WorkTypeGroupList.Concat(new[] { new WorkTypeGroupDefinition { Id = _workTypeGroups.DefaultGroupId, WorkTypeList = ungroupedWorkTypes } }).ToList();
            }

            return _workTypeGroups.WorkTypeGroupList;
        }

        /// <summary>
        /// Determines the default material/workType parameter value of all workTypes
        /// by determining the most used value among their work definitions
        /// </summary>
        /// <param name="material">Material whose default the consumer wants to know</param>
        /// <param name="workTypes">All workTypes to calculate default value</param>
        /// <param name="parameter">The material parameter</param>
        public string GetTextualMaterialParameterDefault(Material material, IList<WorkType> workTypes, TextualParameter parameter)
        {
            return GetMaterialParameterDefault(material, workTypes, parameter, GetParameterDefault, GetWorkDefinitionParameterValue);
        }

        public RangedNumericValue GetNumericMaterialParameterDefault(Material material, IList<WorkType> workTypes, NumericParameterRanged parameter)
        {
            return GetMaterialParameterDefault(material, workTypes, parameter, GetParameterDefault, GetWorkDefinitionParameterValue);
        }

        public double GetEnumerativeMaterialParameterDefault(Material material, IList<WorkType> workTypes, NumericParameterEnumerative parameter)
        {
            return GetMaterialParameterDefault(material, workTypes, parameter, GetParameterDefault, GetWorkDefinitionParameterValue);
        }

        /// <summary>
        /// Each work type contributes one value, and the value with the highest count wins. For
        /// example, values "x", "y", "x" give counts x:2 and y:1 and return "x". On a tie the
        /// comparison keeps the later entry in the dictionary's enumeration. An empty workTypes
        /// list returns the parameter's own default, which also avoids Aggregate, since Aggregate
        /// throws on an empty sequence.
        /// </summary>
        private TValue GetMaterialParameterDefault<TParameter, TValue>(Material material, IList<WorkType> workTypes, TParameter parameter,
            Func<TParameter, TValue> getParameterDefaultFunc, Func<Material, WorkType, TParameter, TValue> getWorkDefinitionParameterValueFunc)
        {
            if (workTypes.Count == 0)
            {
                return getParameterDefaultFunc(parameter);
            }

            // for most used value to be determined, group all parameters by their values and count # of occurrences...
            var valuesCount = new Dictionary<TValue, int>();
            foreach (var workType in workTypes)
            {
                // The work definition lookup inside the value function expects every given work
                // type to have a definition for the material.
                var value = getWorkDefinitionParameterValueFunc(material, workType, parameter);

                if (!valuesCount.ContainsKey(value))
                {
                    valuesCount.Add(value, 0);
                }

                valuesCount[value]++;  // count # of occurrences!
            }

            // and determine the one value that is used most 
            return valuesCount.Aggregate((a, b) => a.Value > b.Value ? a : b).Key;
        }

        /// <summary>
        /// Each field falls back from the work definition's specific value to the work type's
        /// specific value and then to the parameter's own value. For example, a null definition
        /// value, a work type value of 2.5 and a default of 1 give 2.5. Value equality of the
        /// returned RangedNumericValue decides how the counting above groups values.
        /// </summary>
        public RangedNumericValue GetWorkDefinitionParameterValue(Material material, WorkType workType, NumericParameterRanged parameter)
        {
            var workDefinitionParameter = workType.GetWorkDefinition(material).FindNumericParameter(parameter);

            return new RangedNumericValue
            {
                Value = workDefinitionParameter.SpecificValue ?? workType.FindNumericParameter(parameter).SpecificValue ?? parameter.DefaultValue,
                Min = workDefinitionParameter.SpecificMinValue ?? workType.FindNumericParameter(parameter).SpecificMinValue ?? parameter.MinValue,
                Max = workDefinitionParameter.SpecificMaxValue ?? workType.FindNumericParameter(parameter).SpecificMaxValue ?? parameter.MaxValue,
                StepSize = workDefinitionParameter.SpecificStepSize ?? workType.FindNumericParameter(parameter).SpecificStepSize ?? parameter.StepSize
            };
        }

        public string GetWorkDefinitionParameterValue(Material material, WorkType workType, TextualParameter parameter)
        {
            return GetTextualWorkDefinitionParameterValue(material, workType, parameter);
        }

        public double GetWorkDefinitionParameterValue(Material material, WorkType workType, NumericParameterEnumerative parameter)
        {
            return GetEnumerativeWorkDefinitionParameterValue(material, workType, parameter);
        }

        public void AddParameterToWorkType<TParam>(WorkType workType, TParam param) where TParam : AParameter
        {
            // Each branch is taken when the runtime type of param is the named type or one of its
            // base types, and the first match wins. The work type is changed in memory only;
            // nothing is saved here.
            if (param.GetType().IsAssignableFrom(typeof(NumericParameterRanged)))
            {
                workType.NumericWorkTypeParameters.Add(new NumericWorkTypeParameter { Parameter = param as NumericParameterRanged });
            }
            else if (param.GetType().IsAssignableFrom(typeof(NumericParameterEnumerative)))
            {
                workType.NumericEnumWorkTypeParameters.Add(new NumericEnumWorkTypeParameter { Parameter = param as NumericParameterEnumerative });
            }
            else if (param.GetType().IsAssignableFrom(typeof(TextualParameter)))
            {
                workType.TextualWorkTypeParameters.Add(new TextualWorkTypeParameter { Parameter = param as TextualParameter });
            }
            else
            {
                throw new NotSupportedException("Unknown type of WorkTypeParameter");
            }
        }

        public void RemoveParameterFromWorkType<TParam>(WorkType workType, TParam param) where TParam : AParameter
        {
            if (param.GetType().IsAssignableFrom(typeof(NumericParameterRanged)))
            {
                // Matches by short name; SingleOrDefault throws if the work type lists the
                // parameter more than once.
                workType.NumericWorkTypeParameters.Remove(workType.NumericWorkTypeParameters.SingleOrDefault(p => p.ShortName == param.ShortName));
            }
            else if (param.GetType().IsAssignableFrom(typeof(NumericParameterEnumerative)))
            {
                workType.NumericEnumWorkTypeParameters.Remove(workType.NumericEnumWorkTypeParameters.SingleOrDefault(p => p.ShortName == param.ShortName));
            }
            else if (param.GetType().IsAssignableFrom(typeof(TextualParameter)))
            {
                workType.TextualWorkTypeParameters.Remove(workType.TextualWorkTypeParameters.SingleOrDefault(p => p.ShortName == param.ShortName));
            }
            else
            {
                throw new NotSupportedException("Unknown type of WorkTypeParameter");
            }

            // After the work type's own entry goes, every work definition of this work type also
            // drops its value for the parameter. As above, the changes stay in memory until the
            // caller saves.
            foreach (var workDefinition in workType.UsedMaterials)
            {
                workDefinition.RemoveParameter(param);
            }
        }

        protected RangedNumericValue GetParameterDefault(NumericParameterRanged parameter)
        {
            return new RangedNumericValue
            {
                Value = parameter.DefaultValue,
                Min = parameter.MinValue,
                Max = parameter.MaxValue,
                StepSize = parameter.StepSize
            };
        }

        protected string GetParameterDefault(TextualParameter parameter)
        {
            // The textual default is reported by the short name of its default value, matching
            // what GetTextualWorkDefinitionParameterValue returns for work definitions.
            return parameter.DefaultValue.ShortName;
        }

        protected double GetParameterDefault(NumericParameterEnumerative parameter)
        {
            return parameter.DefaultValue;
        }

        public void SaveParameter(AParameter parameter)
        {
            var parameterDao = Helper.DAOFactory.WorkParameterDAO;
            // Looked up before Save so that an existing parameter yields ParameterChangedEvent and
            // a new one yields ParameterAddedEvent.
            var isChanged = parameterDao.GetItem(parameter.ShortName) != null;

            parameterDao.Save(parameter);

            if (isChanged)
            {
                Messenger.Default.Send(new ParameterChangedEvent(parameter));
            }
            else
            {
                Messenger.Default.Send(new ParameterAddedEvent(parameter));
            }
        }

        public void DeleteParameter(AParameter parameterToDelete)
        {
            // Usages are removed and the work types saved before the parameter itself is deleted,
            // so no saved work type is left holding the deleted parameter.
            DeleteParameterUsages(parameterToDelete);
            Helper.DAOFactory.WorkParameterDAO.DeleteItem(parameterToDelete);

            Messenger.Default.Send(new ParameterDeletedEvent(parameterToDelete));
        }

        private void DeleteParameterUsages(AParameter parameter)
        {
            var workTypeDao = Helper.DAOFactory.WorkTypeDAO;
            var workTypes = workTypeDao.GetItems();

            foreach (var workType in workTypes)
            {
                // Runs for every work type, including those that never had the parameter. All of
                // them are then saved together in a single call.
                RemoveParameterFromWorkType(workType, parameter);
            }

            workTypeDao.Save(workTypes);
        }
    }
}
