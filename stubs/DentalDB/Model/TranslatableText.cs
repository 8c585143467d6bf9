// Stand-in for the DentalDB library's translatable texts, written from this program's calls. A
// translatable text belongs to an item (a material property, a project parameter...) and has a
// translation key made from the item's kind and ShortName, e.g. "MaterialProperty.Shade". Its text
// is the configuration's own text for that key (the Texts section of the configuration file), else
// the program's translation of the key, else the item's ShortName.
using System;
using DentalConfig;
using DentalDB.DataAccess.Model;

namespace DentalDB.Base.WorkParameters.Model
{
    /// <summary>An item that owns translatable texts.</summary>
    internal interface ITranslatableOwner
    {
        string ShortName { get; }

        /// <summary>The key of the item's description, e.g. "MaterialProperty.Shade".</summary>
        string TranslationKey { get; }
    }

    [Serializable]
    public class TranslatableText
    {
        private readonly ITranslatableOwner _owner;
        private readonly string _keySuffix;

        internal TranslatableText(ITranslatableOwner owner, string keySuffix = "")
        {
            _owner = owner;
            _keySuffix = keySuffix;
        }

        internal string Key => _owner.TranslationKey + _keySuffix;

        /// <summary>The text for the key in the open configuration (WorkParamsInfo.Default); never null.</summary>
        internal string Text => TextLookup.Resolve(Key, _owner.ShortName);

        /// <summary>
        /// Gives the configuration a text for this key when it has none yet: the program's
        /// translation of the key, else the item's ShortName. The configuration keeps it and writes
        /// it to its file with its next write.
        /// </summary>
        public void Translate(WorkParamsInfo info)
        {
            info = info ?? WorkParamsInfo.Default;
            if (info.TryGetText(Key, out _))
            {
                return;
            }
            string text = null;
            if (!ConfigBase.Translation.TryTranslate(Key, ref text))
            {
                text = _owner.ShortName ?? "";
            }
            info.SetText(Key, text);
        }
    }
}
