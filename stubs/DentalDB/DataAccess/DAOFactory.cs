// Stand-in for the DentalDB library's data access objects, written from this program's calls. A
// DAOFactory is bound to one WorkParamsInfo (one configuration file, format in WorkParamsXml.cs).
// Every Get reads the configuration afresh and returns new, independent objects, so that changes
// to them stay local until they are saved; within one GetItems result, references (a work
// definition's material, an entry's parameter) are shared objects. Items are keyed by ShortName
// (material images by Name): Save adds or replaces the item with that key, DeleteItem removes the
// item with the key of the one given. Every Save and DeleteItem writes the file at once. An item
// that cannot be stored (no ShortName, a material parameter without property...) makes Save throw
// InvalidDataException before anything is changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DentalConfig;
using DentalDB.Base.WorkParameters.DAO.Parameters;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DataAccess.Model;

namespace DentalDB.Base.WorkParameters.DAO
{
    public interface IDAO<T>
    {
        /// <summary>The item with that key, or null.</summary>
        T GetItem(string shortName);

        IList<T> GetItems();

        void Save(T item);

        void DeleteItem(T item);
    }

    public interface IMaterialDAO : IDAO<Material>
    {
    }

    public interface IWorkTypeDAO : IDAO<WorkType>
    {
        /// <summary>Saves several work types with one write of the file.</summary>
        void Save(IEnumerable<WorkType> workTypes);

        /// <summary>True when work types have the value as their own value; workTypes becomes the list of them.</summary>
        bool IsTextualParameterValueInUseByWorkType(ParamTextValue value, ref IList<WorkType> workTypes);

        /// <summary>True when work definitions have the value as their own value; workDefinitions becomes the list of them.</summary>
        bool IsTextualParameterValueInUseByWorkDefinition(ParamTextValue value, ref IList<WorkDefinition> workDefinitions);
    }

    public interface IMaterialPropertyDAO : IDAO<MaterialProperty>
    {
        /// <summary>False, with a message for the user, while materials have parameters for the property.</summary>
        bool CanRemove(MaterialProperty property, out string warningMessage);
    }

    public interface IMaterialImageDAO : IDAO<MaterialImage>
    {
    }

    public interface ITreatmentParameterDAO : IDAO<TextualTreatmentParameter>
    {
    }

    public interface IJobCustomInfoFieldDAO : IDAO<JobCustomInfoField>
    {
    }

    public class DAOFactory
    {
        private DAOFactory(WorkParamsInfo workParams)
        {
            MaterialDAO = new MaterialDAOImpl(workParams);
            WorkTypeDAO = new WorkTypeDAOImpl(workParams);
            MaterialPropertyDAO = new MaterialPropertyDAOImpl(workParams);
            MaterialImageDAO = new MaterialImageDAOImpl(workParams);
            WorkParameterDAO = new WorkParameterDAOImpl(workParams);
            TreatmentParameterDAO = new TreatmentParameterDAOImpl(workParams);
            JobCustomInfoFieldDAO = new JobCustomInfoFieldDAOImpl(workParams);
        }

        /// <summary>The DAOs over that configuration.</summary>
        public static DAOFactory CreateFromWorkParams(WorkParamsInfo workParams)
        {
            if (workParams == null)
            {
                throw new ArgumentNullException(nameof(workParams));
            }
            return new DAOFactory(workParams);
        }

        public IMaterialDAO MaterialDAO { get; private set; }

        public IWorkTypeDAO WorkTypeDAO { get; private set; }

        public IMaterialPropertyDAO MaterialPropertyDAO { get; private set; }

        public IMaterialImageDAO MaterialImageDAO { get; private set; }

        public IWorkParameterDAO WorkParameterDAO { get; private set; }

        public ITreatmentParameterDAO TreatmentParameterDAO { get; private set; }

        public IJobCustomInfoFieldDAO JobCustomInfoFieldDAO { get; private set; }
    }

    /// <summary>A DAO over one section of the configuration, whose elements are keyed by an attribute.</summary>
    internal abstract class SectionDAO<T> : IDAO<T> where T : class
    {
        private readonly string _section;
        private readonly string _keyAttribute;

        protected SectionDAO(WorkParamsInfo workParams, string section, string keyAttribute = "ShortName")
        {
            WorkParams = workParams;
            _section = section;
            _keyAttribute = keyAttribute;
        }

        protected WorkParamsInfo WorkParams { get; private set; }

        protected abstract string KeyOf(T item);

        protected abstract IList<T> ReadAll(XElement root);

        protected abstract XElement ToElement(T item);

        public virtual T GetItem(string shortName)
        {
            return shortName == null ? null : GetItems().FirstOrDefault(i => KeyOf(i) == shortName);
        }

        public IList<T> GetItems()
        {
            return WorkParams.Read(ReadAll);
        }

        public void Save(T item)
        {
            Save(new[] { item });
        }

        public void Save(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            // Every element is made before the document changes, so a failing item changes nothing.
            var elements = items.Select(item =>
            {
                if (item == null)
                {
                    throw new ArgumentNullException(nameof(items), "Cannot save null.");
                }
                if (string.IsNullOrWhiteSpace(KeyOf(item)))
                {
                    throw new InvalidDataException($"A {typeof(T).Name} without a name cannot be saved.");
                }
                var element = ToElement(item);
                element.SetAttributeValue(_keyAttribute, KeyOf(item));
                return (item, element);
            }).ToList();
            WorkParams.Write(root =>
            {
                var section = WorkParamsXml.Section(root, _section);
                foreach (var (item, element) in elements)
                {
                    OnSaving(root, item);
                    var key = (string)element.Attribute(_keyAttribute);
                    var existing = section.Elements().Where(e => (string)e.Attribute(_keyAttribute) == key).ToList();
                    if (existing.Count == 0)
                    {
                        section.Add(element);
                    }
                    else
                    {
                        existing[0].ReplaceWith(element);
                        existing.Skip(1).Remove();
                    }
                }
            });
        }

        /// <summary>Called in the write of each saved item, before its element replaces the stored one.</summary>
        protected virtual void OnSaving(XElement root, T item)
        {
        }

        public void DeleteItem(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            var key = KeyOf(item);
            WorkParams.Write(root => WorkParamsXml.Items(root, _section).Where(e => (string)e.Attribute(_keyAttribute) == key).Remove());
        }
    }

    internal sealed class MaterialDAOImpl : SectionDAO<Material>, IMaterialDAO
    {
        public MaterialDAOImpl(WorkParamsInfo workParams)
            : base(workParams, WorkParamsXml.MaterialsSection)
        {
        }

        public override Material GetItem(string shortName)
        {
            return WorkParams.Read(root => WorkParamsXml.ReadMaterial(root, shortName));
        }

        protected override string KeyOf(Material item) => item.ShortName;

        protected override IList<Material> ReadAll(XElement root) => WorkParamsXml.ReadMaterials(root);

        protected override XElement ToElement(Material item) => WorkParamsXml.WriteMaterial(item);
    }

    internal sealed class WorkTypeDAOImpl : SectionDAO<WorkType>, IWorkTypeDAO
    {
        public WorkTypeDAOImpl(WorkParamsInfo workParams)
            : base(workParams, WorkParamsXml.WorkTypesSection)
        {
        }

        protected override string KeyOf(WorkType item) => item.ShortName;

        protected override IList<WorkType> ReadAll(XElement root) => WorkParamsXml.ReadWorkTypes(root);

        protected override XElement ToElement(WorkType item)
        {
            if (item.OwnWorkName != null)
            {
                WorkParams.SetText("WorkType." + item.ShortName, item.OwnWorkName);
            }
            return WorkParamsXml.WriteWorkType(item);
        }

        public bool IsTextualParameterValueInUseByWorkType(ParamTextValue value, ref IList<WorkType> workTypes)
        {
            workTypes = GetItems().Where(wt => wt.TextualWorkTypeParameters.Any(e => HasAsOwnValue(e, value))).ToList();
            return workTypes.Count > 0;
        }

        public bool IsTextualParameterValueInUseByWorkDefinition(ParamTextValue value, ref IList<WorkDefinition> workDefinitions)
        {
            workDefinitions = GetItems().SelectMany(wt => wt.UsedMaterials).Where(d => d.TextualEntries.Any(e => HasAsOwnValue(e, value))).ToList();
            return workDefinitions.Count > 0;
        }

        /// <summary>Matched by the value's ShortName and, when the value has one, its parameter's ShortName.</summary>
        private static bool HasAsOwnValue(TextualWorkTypeParameter entry, ParamTextValue value)
        {
            return value != null && entry.SpecificValue != null && entry.SpecificValue.ShortName == value.ShortName
                   && (value.Parameter == null || entry.ShortName == value.Parameter.ShortName);
        }
    }

    internal sealed class MaterialPropertyDAOImpl : SectionDAO<MaterialProperty>, IMaterialPropertyDAO
    {
        public MaterialPropertyDAOImpl(WorkParamsInfo workParams)
            : base(workParams, WorkParamsXml.MaterialPropertiesSection)
        {
        }

        protected override string KeyOf(MaterialProperty item) => item.ShortName;

        protected override IList<MaterialProperty> ReadAll(XElement root) => WorkParamsXml.ReadMaterialProperties(root);

        protected override XElement ToElement(MaterialProperty item) => WorkParamsXml.WriteMaterialProperty(item);

        public bool CanRemove(MaterialProperty property, out string warningMessage)
        {
            var users = WorkParams.Read(WorkParamsXml.ReadMaterials).Where(m => m.IsMaterialPropertySet(property)).Select(m => m.FullName).ToList();
            if (users.Count == 0)
            {
                warningMessage = "";
                return true;
            }
            string format = null;
            if (!ConfigBase.Translation.TryTranslate("DentalDB.MaterialPropertyInUse", ref format) || format == null)
            {
                format = "The material property {0} cannot be removed while these materials use it: {1}";
            }
            warningMessage = string.Format(format, property?.ShortName, string.Join(", ", users));
            return false;
        }
    }

    internal sealed class MaterialImageDAOImpl : SectionDAO<MaterialImage>, IMaterialImageDAO
    {
        public MaterialImageDAOImpl(WorkParamsInfo workParams)
            : base(workParams, WorkParamsXml.MaterialImagesSection, "Name")
        {
        }

        protected override string KeyOf(MaterialImage item) => item.Name;

        protected override IList<MaterialImage> ReadAll(XElement root) => WorkParamsXml.ReadMaterialImages(root);

        protected override XElement ToElement(MaterialImage item) => WorkParamsXml.WriteMaterialImage(item);
    }

    internal sealed class WorkParameterDAOImpl : SectionDAO<AParameter>, IWorkParameterDAO
    {
        public WorkParameterDAOImpl(WorkParamsInfo workParams)
            : base(workParams, WorkParamsXml.ParametersSection)
        {
        }

        protected override string KeyOf(AParameter item) => item.ShortName;

        protected override IList<AParameter> ReadAll(XElement root) => WorkParamsXml.ReadParameters(root).Values.ToList();

        protected override XElement ToElement(AParameter item)
        {
            if (item.OwnDescription != null)
            {
                WorkParams.SetText("Parameter." + item.ShortName, item.OwnDescription);
            }
            return WorkParamsXml.WriteParameter(item);
        }

        protected override void OnSaving(XElement root, AParameter item) => WorkParamsXml.FollowRenamedValues(root, item);

        public IList<string> GetAllParameterNames()
        {
            return GetItems().SelectMany(p => new[] { p.ShortName }.Concat(WorkParamsXml.DependentParameterNames(p)))
                .Where(n => !string.IsNullOrEmpty(n))
                .Distinct()
                .ToList();
        }
    }

    internal sealed class TreatmentParameterDAOImpl : SectionDAO<TextualTreatmentParameter>, ITreatmentParameterDAO
    {
        public TreatmentParameterDAOImpl(WorkParamsInfo workParams)
            : base(workParams, WorkParamsXml.TreatmentParametersSection)
        {
        }

        protected override string KeyOf(TextualTreatmentParameter item) => item.ShortName;

        protected override IList<TextualTreatmentParameter> ReadAll(XElement root) => WorkParamsXml.ReadTreatmentParameters(root);

        protected override XElement ToElement(TextualTreatmentParameter item) => WorkParamsXml.WriteTreatmentParameter(item);
    }

    internal sealed class JobCustomInfoFieldDAOImpl : SectionDAO<JobCustomInfoField>, IJobCustomInfoFieldDAO
    {
        public JobCustomInfoFieldDAOImpl(WorkParamsInfo workParams)
            : base(workParams, WorkParamsXml.JobCustomInfoFieldsSection)
        {
        }

        protected override string KeyOf(JobCustomInfoField item) => item.ShortName;

        protected override IList<JobCustomInfoField> ReadAll(XElement root) => WorkParamsXml.ReadJobCustomInfoFields(root);

        protected override XElement ToElement(JobCustomInfoField item) => WorkParamsXml.WriteJobCustomInfoField(item);
    }
}

namespace DentalDB.Base.WorkParameters.DAO.Parameters
{
    public interface IWorkParameterDAO : IDAO<AParameter>
    {
        /// <summary>The ShortNames of all parameters and of all their dependent parameters.</summary>
        IList<string> GetAllParameterNames();
    }
}
