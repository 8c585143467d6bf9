using DentalDB.Base.WorkParameters.Helpers;
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.DentalObjects.Model;
using DentalDB.DentalObjects.Utils;
using System.Collections.Generic;
using static DentalConfig.ConfigBase;

namespace WorkParamConfigToolWPF.Utils {
    public class MaterialPrototypeHelper {

        /// <summary>
        /// A SortedSet drops duplicates and orders by the default string comparer, not by the order
        /// written here. Each Id also forms a "MaterialClass.&lt;Id&gt;" translation key.
        /// </summary>
        private static readonly SortedSet<string> prototypeIds = new SortedSet<string>()
        {
            "ZI", //Zirkonium
            "ZIHT",//Zirkonium HT
            "MLZI",//Zirkonium ML
            "GCER",//Glaskeram
            "LS1",//Lithium Silikat 1
            "LS2",//Lithium Silikat 2
            "FS",//Feldspat
            "PMMA",//PMMA
            "TEMP",//TEMP
            "TRYIN", //Try In
            "RC", //Resin Composite
            "WAX", //Wax
            "NP",
            "TI", //Pure Titanium
            "PEEK",//PEEK
            "AU", //Au
            "MLPMMA", //PMMA ML
            "RESPERM", //Permanent Resin
            "RESCAST", //Cast Resin
            "RESTEMP", //Temporäres Kunstharz
            "RESSPLINT", //Resin Splint
            "RESDENTUREBASE",
            "RESDENTURETEETH",
            "RESTRY" //Try In Resin
        };

        private static object _lock = new object();
        private static List<MaterialPrototype> _materialPrototypes = null;

        /// <summary>
        /// Filled once under the lock, and published only when full. Every caller gets the same list
        /// instance, so changes to it are seen by all.
        /// </summary>
        public static List<MaterialPrototype> MaterialPrototypes
        {
            get
            {
                if (_materialPrototypes == null)
                {
                    lock (_lock)
                    {
                        if (_materialPrototypes == null)
                        {
                            var materialPrototypes = new List<MaterialPrototype>();

                            foreach (var materialId in prototypeIds)
                            {
                                materialPrototypes.Add(new MaterialPrototype(materialId));
                            }
                            _materialPrototypes = materialPrototypes;
                        }
                    }
                }
                return _materialPrototypes;
            }
        }
    }

    public class MaterialPrototype {

        public string Id { get; set; }
        /// <summary>
        /// Starts as the Id and stays the Id unless TryTranslate writes a translation into it.
        /// </summary>
        public string Description {
            get {
                var translationKey = string.Format("MaterialClass.{0}", this.Id);
                var description = this.Id;
                Translation.TryTranslate(translationKey, ref description);
                return description;
            }
        }

        public MaterialPrototype(string id) {
            Id = id;
        }
    }

}
