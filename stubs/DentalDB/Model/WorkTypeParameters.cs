// Stand-in for the DentalDB library's parameter entries of work types and work definitions, written
// from this program's calls. An entry in a WorkType's list says that the parameter applies to that
// work type; an entry of a WorkDefinition holds the values for that work type and one material.
// Each entry keeps optional own values (the Specific... members). The effective Value is the
// entry's own value, else (for a work definition's entry) the work type's own value, else the
// parameter's default. Setting Value stores an own value.
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.Base.WorkParameters.Model;

namespace DentalDB.Base.WorkParameters.Model.Treatment.Parameters
{
    [Serializable]
    public abstract class WorkTypeParameterBase
    {
        /// <summary>The ShortName of the parameter of this entry.</summary>
        public abstract string ShortName { get; }

        /// <summary>The work definition that holds this entry, or null for a work type's entry.</summary>
        internal WorkDefinition Definition { get; set; }

        internal abstract bool HasOwnValues { get; }
    }

    [Serializable]
    public abstract class AWorkTypeParameter<TParameter, TValue, TNullableValue> : WorkTypeParameterBase
        where TParameter : AParameter
    {
        public TParameter Parameter { get; set; }

        public override string ShortName => Parameter?.ShortName;

        /// <summary>The effective value; setting it stores an own value in this entry.</summary>
        public abstract TValue Value { get; set; }

        /// <summary>True when this entry has an own value instead of inheriting one.</summary>
        public abstract bool IsOverriddenDefaultValue();

        internal override bool HasOwnValues => IsOverriddenDefaultValue();

        /// <summary>The work type's entry for the same parameter, when this entry belongs to a work definition.</summary>
        internal T InheritedEntry<T>(Func<WorkType, IEnumerable<T>> list) where T : WorkTypeParameterBase
        {
            var workType = Definition?.WorkType;
            return workType == null ? null : list(workType).FirstOrDefault(e => e.ShortName == ShortName);
        }
    }

    [Serializable]
    public class NumericWorkTypeParameter : AWorkTypeParameter<NumericParameterRanged, double, double?>
    {
        public double? SpecificValue { get; internal set; }

        public double? SpecificMinValue { get; internal set; }

        public double? SpecificMaxValue { get; internal set; }

        public double? SpecificStepSize { get; internal set; }

        public override double Value
        {
            get { return SpecificValue ?? Inherited?.SpecificValue ?? Parameter?.DefaultValue ?? 0; }
            set { SpecificValue = value; }
        }

        public double MinValue
        {
            get { return SpecificMinValue ?? Inherited?.SpecificMinValue ?? Parameter?.MinValue ?? 0; }
            set { SpecificMinValue = value; }
        }

        public double MaxValue
        {
            get { return SpecificMaxValue ?? Inherited?.SpecificMaxValue ?? Parameter?.MaxValue ?? 0; }
            set { SpecificMaxValue = value; }
        }

        public override bool IsOverriddenDefaultValue()
        {
            return SpecificValue.HasValue || SpecificMinValue.HasValue || SpecificMaxValue.HasValue || SpecificStepSize.HasValue;
        }

        private NumericWorkTypeParameter Inherited => InheritedEntry(wt => wt.NumericWorkTypeParameters);
    }

    [Serializable]
    public class NumericEnumWorkTypeParameter : AWorkTypeParameter<NumericParameterEnumerative, DoubleEnumValue, DoubleEnumValue>
    {
        /// <summary>The entry's own value: one of the parameter's values, or null.</summary>
        internal DoubleEnumValue SpecificValue { get; set; }

        public override DoubleEnumValue Value
        {
            get { return SpecificValue ?? Inherited?.SpecificValue ?? Parameter?.DefaultValueObject; }
            set { SpecificValue = value; }
        }

        /// <summary>The values the parameter allows.</summary>
        public IEnumerable<DoubleEnumValue> Values => Parameter?.Values ?? Enumerable.Empty<DoubleEnumValue>();

        public override bool IsOverriddenDefaultValue()
        {
            return SpecificValue != null;
        }

        private NumericEnumWorkTypeParameter Inherited => InheritedEntry(wt => wt.NumericEnumWorkTypeParameters);
    }

    [Serializable]
    public class TextualWorkTypeParameter : AWorkTypeParameter<TextualParameter, ParamTextValue, ParamTextValue>
    {
        /// <summary>The entry's own value: one of the parameter's values, or null.</summary>
        internal ParamTextValue SpecificValue { get; set; }

        public override ParamTextValue Value
        {
            get { return SpecificValue ?? Inherited?.SpecificValue ?? Parameter?.DefaultValue; }
            set { SpecificValue = value; }
        }

        /// <summary>The parameter's value with that ShortName, or null.</summary>
        public ParamTextValue FindValueById(string shortName)
        {
            return Parameter?.ParameterList.FirstOrDefault(v => v.ShortName == shortName);
        }

        public override bool IsOverriddenDefaultValue()
        {
            return SpecificValue != null;
        }

        private TextualWorkTypeParameter Inherited => InheritedEntry(wt => wt.TextualWorkTypeParameters);
    }
}
