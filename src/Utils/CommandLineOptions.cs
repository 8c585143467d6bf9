using System;
using System.Linq;

namespace WorkParamConfigToolWPF.Utils
{
    /// <summary>
    /// The export switches of the program's command line. Each switch is its flag's name with a
    /// leading slash, e.g. /GenerateMaterialList, matched case-insensitively.
    /// </summary>
    public static class CommandLineOptions
    {
        /// <summary>The arguments read, without the program itself.</summary>
        internal static string[] Arguments = Environment.GetCommandLineArgs().Skip(1).ToArray();

        public static bool GenerateDependentParamTranslation => IsSet(nameof(GenerateDependentParamTranslation));

        public static bool GenerateAllRecoInfos => IsSet(nameof(GenerateAllRecoInfos));

        public static bool GenerateRecoTypeList => IsSet(nameof(GenerateRecoTypeList));

        public static bool GenerateMaterialList => IsSet(nameof(GenerateMaterialList));

        public static bool GenerateMaterialParameters => IsSet(nameof(GenerateMaterialParameters));

        public static bool GenerateNumericConstructionParameters => IsSet(nameof(GenerateNumericConstructionParameters));

        /// <summary>True when any of the reco-info exports is asked for.</summary>
        public static bool IsGenerationRequired => GenerateAllRecoInfos || GenerateRecoTypeList || GenerateMaterialList
                                                   || GenerateMaterialParameters || GenerateNumericConstructionParameters;

        private static bool IsSet(string name)
        {
            return Arguments.Any(argument => string.Equals(argument, "/" + name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
