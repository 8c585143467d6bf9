/*
 * Checks that the static CommandLineOptions flags follow whatever array is assigned to Arguments:
 * switch names match in any letter case, an unrelated argument leaves the flags unset, and
 * GenerateDependentParamTranslation on its own does not make IsGenerationRequired true.
 */
using WorkParamConfigToolWPF.Utils;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    public class CommandLineOptionsTests
    {
        [Fact]
        public void Switches_SetTheirFlags_CaseInsensitively()
        {
            // Arguments is static and shared with other tests, so the old array is kept and put
            // back in finally even when an assertion fails.
            var saved = CommandLineOptions.Arguments;
            try
            {
                CommandLineOptions.Arguments = new[] { "/generatematerialLIST", "/GenerateDependentParamTranslation", "other" };
                Assert.True(CommandLineOptions.GenerateMaterialList);
                Assert.True(CommandLineOptions.GenerateDependentParamTranslation);
                Assert.True(CommandLineOptions.IsGenerationRequired);
                Assert.False(CommandLineOptions.GenerateAllRecoInfos);
                Assert.False(CommandLineOptions.GenerateRecoTypeList);

                CommandLineOptions.Arguments = new[] { "/GenerateDependentParamTranslation" };
                Assert.False(CommandLineOptions.IsGenerationRequired);
            }
            finally
            {
                CommandLineOptions.Arguments = saved;
            }
        }
    }
}
