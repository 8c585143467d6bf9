// Stand-in for the DentalDB library's work types (restorations) and work definitions, written from
// this program's calls. A work type lists the parameters that apply to it (with optional own
// values) and, in UsedMaterials, one work definition per material usable for it; a work definition
// holds the parameter values for that work type and material. Entries are matched by the
// parameter's ShortName, so parameter objects loaded separately can be passed in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DataAccess.Model;

namespace DentalDB.Base.WorkParameters.Model
{
    [Serializable]
    public class WorkType
    {
        // Typed object so that nothing loads WPF until the image is used.
        [NonSerialized]
        private object _image;
        [NonSerialized]
        private string _imageShortName;

        public WorkType()
        {
            UsedMaterials = new WorkDefinitionCollection(this);
            NumericWorkTypeParameters = new List<NumericWorkTypeParameter>();
            NumericEnumWorkTypeParameters = new List<NumericEnumWorkTypeParameter>();
            TextualWorkTypeParameters = new List<TextualWorkTypeParameter>();
        }

        public string ShortName { get; set; }

        private string _workName;

        /// <summary>
        /// The configuration's text for "WorkType.&lt;ShortName&gt;", else the ShortName; never null.
        /// A name set here becomes the configuration's text when the work type is saved.
        /// </summary>
        public string WorkName
        {
            get { return _workName ?? TextLookup.Resolve("WorkType." + ShortName, ShortName); }
            set { _workName = value; }
        }

        internal string OwnWorkName => _workName;

        public bool ConnectorPossible { get; set; }

        public bool AutoConnector { get; set; }

        public bool ConnectorCanConnectThrough { get; set; }

        public bool SeparateGingivaScanPossible { get; set; }

        public bool ExcludeInMultiDieMode { get; set; }

        public bool RequiresAdvancedModule { get; set; }

        /// <summary>The picture AppDir\icons\worktype\&lt;ShortName&gt; (.png, .jpg, ...), or null when there is none.</summary>
        public ImageSource Image
        {
            get
            {
                if (_imageShortName != ShortName)
                {
                    _image = Pictures.DecodeOrNull(Pictures.ReadWorkTypePicture(ShortName));
                    _imageShortName = ShortName;
                }
                return (ImageSource)_image;
            }
        }

        /// <summary>One work definition per material usable for this work type; adding one makes this its WorkType.</summary>
        public IList<WorkDefinition> UsedMaterials { get; private set; }

        public IList<NumericWorkTypeParameter> NumericWorkTypeParameters { get; private set; }

        public IList<NumericEnumWorkTypeParameter> NumericEnumWorkTypeParameters { get; private set; }

        public IList<TextualWorkTypeParameter> TextualWorkTypeParameters { get; private set; }

        /// <summary>The work definition for the material with that ShortName, or null.</summary>
        public WorkDefinition GetWorkDefinition(string materialShortName)
        {
            return UsedMaterials.FirstOrDefault(d => d.Material != null && d.Material.ShortName == materialShortName);
        }

        /// <summary>The work definition for the material (matched by ShortName), or null.</summary>
        public WorkDefinition GetWorkDefinition(Material material)
        {
            return material == null ? null : GetWorkDefinition(material.ShortName);
        }

        /// <summary>This work type's entry for the parameter; when it has none, an entry without own values that is not added.</summary>
        public NumericWorkTypeParameter FindNumericParameter(NumericParameterRanged parameter)
        {
            return NumericWorkTypeParameters.FirstOrDefault(e => e.ShortName == parameter.ShortName)
                   ?? new NumericWorkTypeParameter { Parameter = parameter };
        }
    }

    [Serializable]
    public class WorkDefinition
    {
        private readonly List<NumericWorkTypeParameter> _numericParameters = new List<NumericWorkTypeParameter>();
        private readonly List<NumericEnumWorkTypeParameter> _numericEnumParameters = new List<NumericEnumWorkTypeParameter>();
        private readonly List<TextualWorkTypeParameter> _textualParameters = new List<TextualWorkTypeParameter>();

        public Material Material { get; set; }

        public WorkType WorkType { get; set; }

        internal List<NumericWorkTypeParameter> NumericEntries => _numericParameters;

        internal List<NumericEnumWorkTypeParameter> NumericEnumEntries => _numericEnumParameters;

        internal List<TextualWorkTypeParameter> TextualEntries => _textualParameters;

        /// <summary>
        /// false: this definition's entry (made when missing) for every ranged parameter of the work
        /// type; true: only the entries that have own values.
        /// </summary>
        public IEnumerable<NumericWorkTypeParameter> GetNumericParams(bool onlyOverridden)
        {
            return GetParams(onlyOverridden, _numericParameters, wt => wt.NumericWorkTypeParameters, e => e.Parameter == null ? null : GetNumericParameter(e.Parameter));
        }

        /// <summary>As GetNumericParams, for the enumerative parameters.</summary>
        public IEnumerable<NumericEnumWorkTypeParameter> GetNumericEnumParams(bool onlyOverridden)
        {
            return GetParams(onlyOverridden, _numericEnumParameters, wt => wt.NumericEnumWorkTypeParameters, e => e.Parameter == null ? null : GetNumericEnumParameter(e.Parameter));
        }

        /// <summary>As GetNumericParams, for the textual parameters.</summary>
        public IEnumerable<TextualWorkTypeParameter> GetTextualParams(bool onlyOverridden)
        {
            return GetParams(onlyOverridden, _textualParameters, wt => wt.TextualWorkTypeParameters, e => e.Parameter == null ? null : GetTextualParameter(e.Parameter));
        }

        /// <summary>This definition's entry for the ranged parameter, made when missing.</summary>
        public NumericWorkTypeParameter GetNumericParameter(NumericParameter parameter)
        {
            if (!(parameter is NumericParameterRanged ranged))
            {
                throw new ArgumentException("Not a ranged numeric parameter: " + parameter?.ShortName, nameof(parameter));
            }
            return GetOrAdd(_numericParameters, ranged, () => new NumericWorkTypeParameter { Parameter = ranged });
        }

        public NumericEnumWorkTypeParameter GetNumericEnumParameter(NumericParameterEnumerative parameter)
        {
            return GetOrAdd(_numericEnumParameters, parameter, () => new NumericEnumWorkTypeParameter { Parameter = parameter });
        }

        public TextualWorkTypeParameter GetTextualParameter(TextualParameter parameter)
        {
            return GetOrAdd(_textualParameters, parameter, () => new TextualWorkTypeParameter { Parameter = parameter });
        }

        /// <summary>This definition's entry for the parameter; when it has none, one without own values (inheriting) that is not added.</summary>
        public NumericWorkTypeParameter FindNumericParameter(NumericParameterRanged parameter)
        {
            return _numericParameters.FirstOrDefault(e => e.ShortName == parameter.ShortName)
                   ?? new NumericWorkTypeParameter { Parameter = parameter, Definition = this };
        }

        public NumericEnumWorkTypeParameter FindNumericEnumParameter(NumericParameterEnumerative parameter)
        {
            return _numericEnumParameters.FirstOrDefault(e => e.ShortName == parameter.ShortName)
                   ?? new NumericEnumWorkTypeParameter { Parameter = parameter, Definition = this };
        }

        public TextualWorkTypeParameter FindTextualParameter(TextualParameter parameter)
        {
            return _textualParameters.FirstOrDefault(e => e.ShortName == parameter.ShortName)
                   ?? new TextualWorkTypeParameter { Parameter = parameter, Definition = this };
        }

        /// <summary>Removes this definition's entries for the parameter (matched by ShortName).</summary>
        public void RemoveParameter(AParameter parameter)
        {
            _numericParameters.RemoveAll(e => e.ShortName == parameter.ShortName);
            _numericEnumParameters.RemoveAll(e => e.ShortName == parameter.ShortName);
            _textualParameters.RemoveAll(e => e.ShortName == parameter.ShortName);
        }

        internal void AddEntry(WorkTypeParameterBase entry)
        {
            entry.Definition = this;
            switch (entry)
            {
                case NumericWorkTypeParameter numeric:
                    _numericParameters.Add(numeric);
                    break;
                case NumericEnumWorkTypeParameter numericEnum:
                    _numericEnumParameters.Add(numericEnum);
                    break;
                case TextualWorkTypeParameter textual:
                    _textualParameters.Add(textual);
                    break;
            }
        }

        private List<T> GetParams<T>(bool onlyOverridden, List<T> own, Func<WorkType, IList<T>> workTypeList, Func<T, T> ownEntryFor)
            where T : WorkTypeParameterBase
        {
            if (onlyOverridden || WorkType == null)
            {
                return own.Where(e => !onlyOverridden || e.HasOwnValues).ToList();
            }
            return workTypeList(WorkType).Select(ownEntryFor).Where(e => e != null).ToList();
        }

        private T GetOrAdd<T, TParameter>(List<T> own, TParameter parameter, Func<T> create)
            where T : WorkTypeParameterBase
            where TParameter : AParameter
        {
            var entry = own.FirstOrDefault(e => e.ShortName == parameter.ShortName);
            if (entry == null)
            {
                entry = create();
                AddEntry(entry);
            }
            return entry;
        }
    }

    /// <summary>The UsedMaterials of a work type: an added work definition gets that work type.</summary>
    [Serializable]
    internal sealed class WorkDefinitionCollection : Collection<WorkDefinition>
    {
        private readonly WorkType _owner;

        public WorkDefinitionCollection(WorkType owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, WorkDefinition item)
        {
            base.InsertItem(index, item);
            if (item != null)
            {
                item.WorkType = _owner;
            }
        }

        protected override void SetItem(int index, WorkDefinition item)
        {
            base.SetItem(index, item);
            if (item != null)
            {
                item.WorkType = _owner;
            }
        }
    }
}
