// Stand-in for the DentalDB library's open configuration (WorkParamsInfo), written from this
// program's calls. A WorkParamsInfo is one configuration file (WorkParamsDB.xml or
// WorkParamsDB-<Name>.xml, format in WorkParamsXml.cs) held in memory as an XML document; the DAOs
// of DAOFactory.CreateFromWorkParams read and change that document, and every change is written to
// the file at once. A configuration made without a file (the first Default when there is no
// configuration file) lives in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DentalConfig;
using DentalDB.DentalObjects;
using GalaSoft.MvvmLight.Messaging;

namespace DentalDB.DataAccess.Model
{
    public class WorkParamsInfo
    {
        private static readonly object DefaultSync = new object();
        private static WorkParamsInfo _default;

        private readonly object _sync = new object();
        private readonly XDocument _document;
        private readonly Dictionary<string, string> _texts;
        private string _hashSHA1;

        private WorkParamsInfo(string filePath, XDocument document, byte[] fileBytes)
        {
            FilePath = filePath;
            _document = document;
            var root = document.Root;
            NameExtended = NullIfEmpty((string)root.Attribute(WorkParamsXml.NameExtendedAttribute));
            HelpLink = NullIfEmpty((string)root.Attribute(WorkParamsXml.HelpLinkAttribute));
            _texts = WorkParamsXml.ReadTexts(root);
            _hashSHA1 = Sha1(fileBytes ?? Serialize());
        }

        /// <summary>
        /// The open configuration. Until one is set, the first read loads the configuration file of
        /// the settings (DentalDB.Config.ApplicationSettings.WorkParamsDB) when it exists and is
        /// valid, and otherwise makes an empty configuration that lives in memory only.
        /// </summary>
        public static WorkParamsInfo Default
        {
            get
            {
                lock (DefaultSync)
                {
                    return _default ??= LoadInitial();
                }
            }
            set
            {
                lock (DefaultSync)
                {
                    _default = value;
                }
            }
        }

        /// <summary>The configuration file, or null for a configuration in memory only.</summary>
        internal string FilePath { get; }

        /// <summary>The configuration's display name, or null; written by Save.</summary>
        public string NameExtended { get; set; }

        /// <summary>A link to help on this configuration, or null; written by Save.</summary>
        public string HelpLink { get; set; }

        /// <summary>The SHA-1 (hexadecimal) of the configuration file's bytes as last read or written.</summary>
        public string HashSHA1
        {
            get
            {
                lock (_sync)
                {
                    return _hashSHA1;
                }
            }
        }

        /// <summary>Writes NameExtended and HelpLink into the file and announces a WorkParametersInfoChangedMessage.</summary>
        public void Save()
        {
            Write(root =>
            {
                root.SetAttributeValue(WorkParamsXml.NameExtendedAttribute, NullIfEmpty(NameExtended));
                root.SetAttributeValue(WorkParamsXml.HelpLinkAttribute, NullIfEmpty(HelpLink));
            });
            Messenger.Default.Send(new WorkParametersInfoChangedMessage(this));
        }

        /// <summary>The stored order of the materials (ShortNames); empty when there is none. A new list on every call.</summary>
        public List<string> GetMaterialSortOrder()
        {
            return Read(WorkParamsXml.ReadMaterialSortOrder);
        }

        /// <summary>Stores the order of the materials; the file is written at once when the order changed.</summary>
        public void SetMaterialSortOrder(List<string> materialSortOrder)
        {
            var order = (materialSortOrder ?? new List<string>()).Where(n => n != null).ToList();
            lock (_sync)
            {
                if (WorkParamsXml.ReadMaterialSortOrder(_document.Root).SequenceEqual(order))
                {
                    return;
                }
                Write(root => WorkParamsXml.WriteMaterialSortOrder(root, order));
            }
        }

        internal static WorkParamsInfo CreateEmpty(string filePath)
        {
            return new WorkParamsInfo(filePath, new XDocument(new XElement(WorkParamsXml.RootName)), null);
        }

        /// <summary>Reads and checks a configuration file; InvalidDataException when it is not a valid one.</summary>
        internal static WorkParamsInfo Load(string filePath)
        {
            var bytes = File.ReadAllBytes(filePath);
            XDocument document;
            try
            {
                using (var stream = new MemoryStream(bytes))
                {
                    document = XDocument.Load(stream);
                }
            }
            catch (XmlException e)
            {
                throw new InvalidDataException($"The configuration file {filePath} is not valid XML: {e.Message}", e);
            }
            if (document.Root == null || document.Root.Name.LocalName != WorkParamsXml.RootName)
            {
                throw new InvalidDataException($"The file {filePath} is not a configuration file (its root element must be <{WorkParamsXml.RootName}>).");
            }
            try
            {
                WorkParamsXml.CheckAll(document.Root);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidDataException || e is OverflowException)
            {
                throw new InvalidDataException($"The configuration file {filePath} is invalid: {e.Message}", e);
            }
            return new WorkParamsInfo(filePath, document, bytes);
        }

        /// <summary>Runs a reader on the document (under the lock).</summary>
        internal T Read<T>(Func<XElement, T> read)
        {
            lock (_sync)
            {
                return read(_document.Root);
            }
        }

        /// <summary>Changes the document (under the lock) and writes the file.</summary>
        internal void Write(Action<XElement> change)
        {
            lock (_sync)
            {
                change(_document.Root);
                WriteFile();
            }
        }

        internal bool TryGetText(string key, out string text)
        {
            lock (_sync)
            {
                return _texts.TryGetValue(key ?? "", out text);
            }
        }

        /// <summary>Sets a text of the configuration; it reaches the file with the next write.</summary>
        internal void SetText(string key, string text)
        {
            lock (_sync)
            {
                _texts[key ?? ""] = text ?? "";
                WorkParamsXml.WriteText(_document.Root, key ?? "", text ?? "");
            }
        }

        /// <summary>The bytes of the configuration's material image with that Name, or null.</summary>
        internal byte[] GetImageData(string name)
        {
            return Read(root => WorkParamsXml.ReadImageData(root, name));
        }

        private void WriteFile()
        {
            var bytes = Serialize();
            if (FilePath != null)
            {
                var directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(directory);
                var temporary = FilePath + ".tmp";
                File.WriteAllBytes(temporary, bytes);
                File.Move(temporary, FilePath, true);
            }
            _hashSHA1 = Sha1(bytes);
        }

        private byte[] Serialize()
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    _document.Save(writer);
                }
                return stream.ToArray();
            }
        }

        private static WorkParamsInfo LoadInitial()
        {
            var file = DentalDB.Config.ApplicationSettings?.WorkParamsDB;
            return WorkParamsInfoHelper.FromFile(file, false, false);
        }

        private static string Sha1(byte[] bytes)
        {
            using (var sha1 = SHA1.Create())
            {
                return Convert.ToHexString(sha1.ComputeHash(bytes));
            }
        }

        private static string NullIfEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }
    }

    public static class WorkParamsInfoHelper
    {
        /// <summary>
        /// Opens a configuration file. A missing file gives, with createIfMissing, an empty
        /// configuration that is written to that path with its first change. Failures (a missing
        /// file without createIfMissing, an unreadable or invalid file) throw with throwOnError;
        /// without it they give an empty configuration in memory only, so the file is never
        /// overwritten.
        /// </summary>
        public static WorkParamsInfo FromFile(string fullPath, bool createIfMissing, bool throwOnError)
        {
            try
            {
                if (string.IsNullOrEmpty(fullPath))
                {
                    throw new ArgumentException("No configuration file given.", nameof(fullPath));
                }
                if (!File.Exists(fullPath))
                {
                    if (createIfMissing)
                    {
                        return WorkParamsInfo.CreateEmpty(fullPath);
                    }
                    throw new FileNotFoundException("The configuration file does not exist.", fullPath);
                }
                return WorkParamsInfo.Load(fullPath);
            }
            catch (Exception) when (!throwOnError)
            {
                return WorkParamsInfo.CreateEmpty(null);
            }
        }
    }

    /// <summary>Texts of items by translation key: the open configuration's, else the program's translation, else a fallback.</summary>
    internal static class TextLookup
    {
        public static string Resolve(string key, string fallback)
        {
            if (WorkParamsInfo.Default.TryGetText(key, out var text))
            {
                return text;
            }
            string translated = null;
            if (ConfigBase.Translation.TryTranslate(key, ref translated) && translated != null)
            {
                return translated;
            }
            return fallback ?? "";
        }
    }
}

namespace DentalDB.DentalObjects
{
    /// <summary>Sent through Messenger.Default when the open configuration's own information was saved.</summary>
    public class WorkParametersInfoChangedMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    {
        public WorkParametersInfoChangedMessage(DentalDB.DataAccess.Model.WorkParamsInfo sender)
            : base(sender)
        {
        }
    }
}
