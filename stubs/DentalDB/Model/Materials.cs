// Stand-in for the DentalDB library's materials, written from this program's calls. A material has
// material parameters, one per material property it sets (a catalogue entry such as "Shade"); each
// material parameter has categories and values, every value in one category, and a default value.
// Material properties and material images are identified by ShortName and Name, so copies loaded
// separately compare equal.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using DentalDB.Base.WorkParameters.Model;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects.Model.Treatment.Parameters;

namespace DentalDB.Base.WorkParameters.Model.Materials
{
    [Serializable]
    public class Material
    {
        // Typed object so that nothing loads WPF until the image is used.
        [NonSerialized]
        private object _bitmap;
        [NonSerialized]
        private string _bitmapImageName;

        public Material()
        {
            MaterialParameters = new List<MaterialParameter>();
        }

        public string ShortName { get; set; }

        /// <summary>Null or empty: the material is shown by its ShortName.</summary>
        public string DisplayName { get; set; }

        /// <summary>DisplayName, or the ShortName when there is none; never null.</summary>
        public string FullName => string.IsNullOrEmpty(DisplayName) ? ShortName ?? "" : DisplayName;

        public bool NoBridgeConnectors { get; set; }

        public Uri InfoPageUrl { get; set; }

        /// <summary>The Name of the material's image, or null for none.</summary>
        public string ImageName { get; set; }

        /// <summary>The material's image (from the open configuration or the generic images), or null.</summary>
        public ImageSource BitmapImage
        {
            get
            {
                if (_bitmapImageName != ImageName)
                {
                    _bitmap = Pictures.DecodeOrNull(MaterialImage.FindData(ImageName));
                    _bitmapImageName = ImageName;
                }
                return (ImageSource)_bitmap;
            }
        }

        /// <summary>Ids of the material classes this material is compatible with (e.g. "ZI"), or null.</summary>
        public ICollection<string> CompatibleMaterialIds { get; set; }

        public IList<MaterialParameter> MaterialParameters { get; private set; }

        /// <summary>The material properties of the material parameters.</summary>
        public IEnumerable<MaterialProperty> SettedProperties => MaterialParameters.Select(p => p.MaterialProperty).Where(p => p != null).ToList();

        /// <summary>True when a material parameter has that property (matched by ShortName).</summary>
        public bool IsMaterialPropertySet(MaterialProperty property)
        {
            return GetMaterialParameterForProperty(property) != null;
        }

        /// <summary>The material parameter with that property (matched by ShortName), or null.</summary>
        public MaterialParameter GetMaterialParameterForProperty(MaterialProperty property)
        {
            return property == null ? null : MaterialParameters.FirstOrDefault(p => p.MaterialProperty != null && p.MaterialProperty.ShortName == property.ShortName);
        }
    }

    /// <summary>A catalogue entry for material parameters; equal to any material property with the same ShortName.</summary>
    [Serializable]
    public class MaterialProperty : ITranslatableOwner
    {
        public MaterialProperty()
        {
            TranslatableDescription = new TranslatableText(this);
        }

        public string ShortName { get; set; }

        public ParameterDisplayMode ParameterDisplayMode { get; set; }

        /// <summary>The text of TranslatableDescription.</summary>
        public string Description => TranslatableDescription.Text;

        /// <summary>Key "MaterialProperty.&lt;ShortName&gt;".</summary>
        public TranslatableText TranslatableDescription { get; private set; }

        string ITranslatableOwner.TranslationKey => "MaterialProperty." + ShortName;

        public override bool Equals(object obj)
        {
            return obj is MaterialProperty other && other.ShortName == ShortName;
        }

        public override int GetHashCode()
        {
            return ShortName == null ? 0 : StringComparer.Ordinal.GetHashCode(ShortName);
        }
    }

    [Serializable]
    public class MaterialParameter
    {
        public MaterialParameter()
        {
            Values = new List<TextualMaterialParameterValue>();
            CategoryList = new List<Category>();
        }

        public MaterialProperty MaterialProperty { get; set; }

        public Material Material { get; set; }

        public List<TextualMaterialParameterValue> Values { get; set; }

        public IList<Category> CategoryList { get; private set; }

        /// <summary>One of Values, or null.</summary>
        public TextualMaterialParameterValue DefaultValue { get; set; }
    }

    [Serializable]
    public class Category
    {
        public string ShortName { get; set; }

        public MaterialParameter Parameter { get; set; }

        /// <summary>The values of the parameter that are in this category.</summary>
        public List<TextualMaterialParameterValue> Values { get; set; } = new List<TextualMaterialParameterValue>();
    }

    [Serializable]
    public class TextualMaterialParameterValue : ITranslatableOwner
    {
        public TextualMaterialParameterValue()
        {
            TranslatableDescription = new TranslatableText(this);
        }

        /// <summary>Unique within the material parameter.</summary>
        public string ShortName { get; set; }

        public Category Category { get; set; }

        public MaterialParameter Parameter { get; set; }

        public ParameterValueMetadata Metadata { get; set; }

        /// <summary>Key "MaterialPropertyValue.&lt;property ShortName&gt;.&lt;ShortName&gt;".</summary>
        public TranslatableText TranslatableDescription { get; private set; }

        string ITranslatableOwner.TranslationKey => "MaterialPropertyValue." + Parameter?.MaterialProperty?.ShortName + "." + ShortName;
    }

    /// <summary>A picture for materials; equal to any material image with the same Name.</summary>
    [Serializable]
    public class MaterialImage
    {
        /// <param name="name">The id that Material.ImageName refers to.</param>
        /// <param name="text">The caption.</param>
        /// <param name="data">The picture file's bytes (PNG, JPEG, ...).</param>
        public MaterialImage(string name, string text, byte[] data)
        {
            Name = name ?? "";
            Text = text ?? Name;
            Data = data;
        }

        public string Name { get; private set; }

        public string Text { get; private set; }

        public byte[] Data { get; private set; }

        /// <summary>The "no image" entry: empty Name and Text, no data.</summary>
        public static MaterialImage DummyMaterialImage()
        {
            return new MaterialImage("", "", null);
        }

        /// <summary>True for the Name or Text of the "no image" entry (null or empty).</summary>
        public static bool IsDummyMaterialImage(string nameOrText)
        {
            return string.IsNullOrEmpty(nameOrText);
        }

        /// <summary>The bytes of the image with that Name: a generic image, or one of the open configuration.</summary>
        internal static byte[] FindData(string name)
        {
            if (IsDummyMaterialImage(name))
            {
                return null;
            }
            if (name.StartsWith(Pictures.GenericImagePrefix, StringComparison.Ordinal))
            {
                var file = Pictures.GenericPictureFiles().FirstOrDefault(f => Pictures.GenericImagePrefix + f.Key == name).Value;
                if (file != null)
                {
                    return File.ReadAllBytes(file);
                }
            }
            return WorkParamsInfo.Default.GetImageData(name);
        }

        public override bool Equals(object obj)
        {
            return obj is MaterialImage other && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(Name);
        }
    }

    /// <summary>The built-in material images: the picture files in the icon folder AppDir\icons\material.</summary>
    public static class GenericMaterialImages
    {
        /// <summary>One image per picture file, Name "Generic.&lt;file name&gt;", Text the file name without extension.</summary>
        public static IEnumerable<MaterialImage> GetAllGenericImages()
        {
            return Pictures.GenericPictureFiles()
                .Select(f => new MaterialImage(Pictures.GenericImagePrefix + f.Key, f.Key, File.ReadAllBytes(f.Value)))
                .ToList();
        }
    }
}
