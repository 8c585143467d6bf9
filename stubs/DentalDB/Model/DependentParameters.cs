// Stand-in for the DentalDB library's dependent (cascading) textual parameters, written from this
// program's calls. A dependent parameter hangs off an enumerative or textual parameter (its
// ParentIndependent) or off a value group of another dependent parameter (its ValueGroupParent).
// Each of its value groups holds the values it offers while the parent has the value named by
// ValueReference: a textual parent's value ShortName (BaseValue), an enumerative parent's number as
// text, or a parent dependent's value ShortName (BaseValueDep).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DentalDB.Base.WorkParameters.Model.Treatment.Parameters;
using DentalDB.DentalObjects.Model.Treatment.Parameters;

namespace DentalDB.DentalObjects.Model.Treatment.Parameters.Dependent
{
    public enum DependentParameterKind
    {
        PropertyInt,
        CheckButton,
        DropDownList,
        Numeric
    }

    [Serializable]
    public class DependentTextualParameter
    {
        public string ShortName { get; set; }

        public DependentParameterKind Kind { get; set; }

        public bool HiddenFromUser { get; set; }

        /// <summary>True for parameters that the configuration generates rather than a user.</summary>
        public bool IsParamDynamicallyGenerated { get; internal set; }

        public List<DependentTextualParameterValueGroup> DependentValues { get; set; } = new List<DependentTextualParameterValueGroup>();

        /// <summary>The textual or enumerative parameter whose dependent list holds this parameter.</summary>
        public AParameter ParentIndependent { get; set; }

        /// <summary>The dependent parameter one of whose value groups holds this parameter.</summary>
        public DependentTextualParameter ParentDependent { get; set; }

        /// <summary>The value group whose DependentTextualParameterList holds this parameter; set when it is added there.</summary>
        public DependentTextualParameterValueGroup ValueGroupParent { get; internal set; }
    }

    [Serializable]
    public class DependentTextualParameterValueGroup
    {
        public DependentTextualParameterValueGroup()
        {
            DependentTextualParameterList = new DependentParameterCollection(this);
        }

        public DependentTextualParameter DependentParameter { get; set; }

        /// <summary>The parent value this group applies to.</summary>
        public string ValueReference { get; set; }

        public ParamTextValue BaseValue { get; set; }

        public DependentParamTextValue BaseValueDep { get; set; }

        public List<DependentParamTextValue> ValueList { get; set; } = new List<DependentParamTextValue>();

        /// <summary>Dependent parameters that hang off the values of this group.</summary>
        public IList<DependentTextualParameter> DependentTextualParameterList { get; private set; }

        public void RemoveDependentParameter(DependentTextualParameter parameter)
        {
            DependentTextualParameterList.Remove(parameter);
        }

        public void RemoveValue(DependentParamTextValue value)
        {
            ValueList.Remove(value);
        }
    }

    [Serializable]
    public class DependentParamTextValue
    {
        public string ShortName { get; set; }

        public string Keyword { get; set; }

        public string Category { get; set; }

        public ParameterValueMetadata Metadata { get; set; }

        public DependentTextualParameter Parameter { get; set; }

        public DependentTextualParameterValueGroup ValueGroup { get; set; }
    }

    /// <summary>
    /// A list of dependent parameters that links each added parameter to its owner: the independent
    /// parameter (ParentIndependent) or the value group (ValueGroupParent).
    /// </summary>
    [Serializable]
    internal sealed class DependentParameterCollection : Collection<DependentTextualParameter>
    {
        private readonly AParameter _parameterOwner;
        private readonly DependentTextualParameterValueGroup _groupOwner;

        public DependentParameterCollection(AParameter owner)
        {
            _parameterOwner = owner;
        }

        public DependentParameterCollection(DependentTextualParameterValueGroup owner)
        {
            _groupOwner = owner;
        }

        protected override void InsertItem(int index, DependentTextualParameter item)
        {
            base.InsertItem(index, item);
            Attach(item);
        }

        protected override void SetItem(int index, DependentTextualParameter item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                Detach(item);
            }
            base.ClearItems();
        }

        private void Attach(DependentTextualParameter item)
        {
            if (item == null)
            {
                return;
            }
            if (_groupOwner != null)
            {
                item.ValueGroupParent = _groupOwner;
            }
            else
            {
                item.ParentIndependent = _parameterOwner;
                item.ValueGroupParent = null;
            }
        }

        private void Detach(DependentTextualParameter item)
        {
            if (item != null && _groupOwner != null && item.ValueGroupParent == _groupOwner)
            {
                item.ValueGroupParent = null;
            }
        }
    }
}
