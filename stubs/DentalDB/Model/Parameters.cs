// Stand-in for the DentalDB library's work parameters, written from this program's calls: ranged
// numeric, enumerative numeric and textual parameters with their values. A parameter is identified
// by its ShortName; two parameter objects of the same kind and ShortName are equal, so copies
// loaded separately compare equal. Dependent textual parameters hang off the values of enumerative
// and textual parameters (see DependentParameters.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent;

namespace DentalDB.Base.WorkParameters.Model.Treatment.Parameters
{
    [Serializable]
    public abstract class AParameter
    {
        public string ShortName { get; set; }

        private string _description;

        /// <summary>
        /// The configuration's text for "Parameter.&lt;ShortName&gt;", else the ShortName; never null.
        /// A text set here becomes the configuration's text when the parameter is saved.
        /// </summary>
        public string Description
        {
            get { return _description ?? TextLookup.Resolve("Parameter." + ShortName, ShortName); }
            set { _description = value; }
        }

        internal string OwnDescription => _description;

        public bool HiddenFromUser { get; set; }

        public bool AdvancedParameter { get; set; }

        public bool ExcludeInMultiDieMode { get; set; }

        /// <summary>Equal when of the same kind with the same ShortName; without a ShortName only to itself.</summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is AParameter other && other.GetType() == GetType() && ShortName != null && ShortName == other.ShortName;
        }

        public override int GetHashCode()
        {
            return ShortName == null ? RuntimeHelpers.GetHashCode(this) : StringComparer.Ordinal.GetHashCode(ShortName);
        }
    }

    [Serializable]
    public abstract class NumericParameter : AParameter
    {
        public virtual double DefaultValue { get; set; }
    }

    [Serializable]
    public class NumericParameterRanged : NumericParameter
    {
        public double MinValue { get; set; } = 0;

        public double MaxValue { get; set; } = 1;

        public double StepSize { get; set; } = 0.1;

        public string Unit { get; set; } = "";
    }

    [Serializable]
    public class NumericParameterEnumerative : NumericParameter
    {
        private List<DoubleEnumValue> _values = new List<DoubleEnumValue>();

        public NumericParameterEnumerative()
        {
            DependentParameters = new DependentParameterCollection(this);
        }

        /// <summary>The allowed values; assigning a list makes this parameter the owner of its values.</summary>
        public List<DoubleEnumValue> Values
        {
            get { return _values; }
            set
            {
                _values = value ?? new List<DoubleEnumValue>();
                foreach (var enumValue in _values.Where(v => v != null))
                {
                    enumValue.Param = this;
                }
            }
        }

        public DoubleEnumValue DefaultValueObject { get; set; }

        /// <summary>The number of DefaultValueObject (0 without one); setting picks the value with that number.</summary>
        public override double DefaultValue
        {
            get { return DefaultValueObject?.Value ?? 0; }
            set { DefaultValueObject = Values.FirstOrDefault(v => v.Value == value) ?? DefaultValueObject; }
        }

        /// <summary>Dependent parameters whose value groups refer to values of this parameter by number.</summary>
        public IList<DependentTextualParameter> DependentParameters { get; private set; }
    }

    /// <summary>One value of an enumerative parameter; values are equal when their numbers are.</summary>
    [Serializable]
    public class DoubleEnumValue
    {
        public double Value { get; set; }

        /// <summary>The number this value is stored under in the configuration file; null for a value not read from it.</summary>
        internal double? StoredValue { get; set; }

        public string Keyword { get; set; }

        public NumericParameterEnumerative Param { get; set; }

        public ParameterValueMetadata Metadata { get; set; }

        public override bool Equals(object obj)
        {
            return obj is DoubleEnumValue other && other.Value.Equals(Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }

    [Serializable]
    public class TextualParameter : AParameter
    {
        public TextualParameter()
        {
            ParameterList = new List<ParamTextValue>();
            DependentParameterList = new DependentParameterCollection(this);
        }

        /// <summary>The selectable values.</summary>
        public IList<ParamTextValue> ParameterList { get; private set; }

        /// <summary>One of ParameterList, or null.</summary>
        public ParamTextValue DefaultValue { get; set; }

        /// <summary>Dependent parameters whose value groups refer to values of this parameter.</summary>
        public IList<DependentTextualParameter> DependentParameterList { get; private set; }

        public bool UseLastSelectedValueAsDefaultInProject { get; set; }
    }

    /// <summary>One value of a textual parameter, identified by its ShortName within the parameter.</summary>
    [Serializable]
    public class ParamTextValue
    {
        public string ShortName { get; set; }

        /// <summary>The ShortName this value is stored under in the configuration file; null for a value not read from it.</summary>
        internal string StoredShortName { get; set; }

        public TextualParameter Parameter { get; set; }

        public ParameterValueMetadata Metadata { get; set; }
    }
}
