// Stand-in for the DentalDB library's project (treatment) parameters and job custom info fields,
// written from this program's calls. Both are identified by ShortName.
using System;
using System.Collections.Generic;
using DentalDB.Base.WorkParameters.Model;

namespace DentalDB.Base.WorkParameters.Model.Treatment
{
    [Serializable]
    public class TextualTreatmentParameter : ITranslatableOwner
    {
        public TextualTreatmentParameter()
        {
            TranslatableDescription = new TranslatableText(this);
            TranslatableToolTip = new TranslatableText(this, ".ToolTip");
        }

        public string ShortName { get; set; }

        public List<TextualTreatmentParameterValue> ParameterValueList { get; set; } = new List<TextualTreatmentParameterValue>();

        /// <summary>The default on a single jaw: one of ParameterValueList, or null.</summary>
        public TextualTreatmentParameterValue DefaultValue { get; set; }

        /// <summary>The default on both jaws: one of ParameterValueList, or null.</summary>
        public TextualTreatmentParameterValue DefaultValueOnBothJaws { get; set; }

        /// <summary>Key "TreatmentParameter.&lt;ShortName&gt;".</summary>
        public TranslatableText TranslatableDescription { get; private set; }

        /// <summary>Key "TreatmentParameter.&lt;ShortName&gt;.ToolTip".</summary>
        public TranslatableText TranslatableToolTip { get; private set; }

        string ITranslatableOwner.TranslationKey => "TreatmentParameter." + ShortName;
    }

    [Serializable]
    public class TextualTreatmentParameterValue : ITranslatableOwner
    {
        public TextualTreatmentParameterValue()
        {
            TranslatableDescription = new TranslatableText(this);
        }

        public string ShortName { get; set; }

        public TextualTreatmentParameter Parameter { get; set; }

        /// <summary>True when the value cannot be chosen for a single jaw.</summary>
        public bool DisabledOnSingleJaw { get; set; }

        /// <summary>Key "TreatmentParameterValue.&lt;parameter ShortName&gt;.&lt;ShortName&gt;".</summary>
        public TranslatableText TranslatableDescription { get; private set; }

        string ITranslatableOwner.TranslationKey => "TreatmentParameterValue." + Parameter?.ShortName + "." + ShortName;
    }

    [Serializable]
    public class JobCustomInfoField : ITranslatableOwner
    {
        public JobCustomInfoField()
        {
            TranslatableDescription = new TranslatableText(this);
        }

        public string ShortName { get; set; }

        /// <summary>How many entered values are remembered.</summary>
        public int HistorySize { get; set; }

        public bool IsRequired { get; set; }

        public bool KeepHistory { get; set; }

        public bool UseLastEnteredAsDefaultValue { get; set; }

        /// <summary>Key "JobCustomInfoField.&lt;ShortName&gt;".</summary>
        public TranslatableText TranslatableDescription { get; private set; }

        string ITranslatableOwner.TranslationKey => "JobCustomInfoField." + ShortName;
    }
}
