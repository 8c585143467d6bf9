/*
 * Shared test support. ConfigurationCollection gives xUnit the name under which classes marked
 * with the Configuration collection run one after another, since they all replace the static
 * Helper.DAOFactory. TestConfiguration.Open writes a configuration into a new temporary folder,
 * loads it into that factory and returns the path, so a test can reload it after saving.
 * UserAnswers implements IUserInteractionService with answers set up in advance, so view models
 * that ask the user can run without a window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WorkParamConfigToolWPF.Services;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel;
using Xunit;

namespace WorkParamConfigToolWPF.Tests
{
    /// <summary>Tests that open configurations share the static Helper.DAOFactory: one at a time.</summary>
    [CollectionDefinition("Configuration")]
    public class ConfigurationCollection
    {
    }

    /// <summary>A configuration file written to a temporary folder of its own.</summary>
    internal static class TestConfiguration
    {
        /// <summary>
        /// Sample holds two materials sorted ZR then EMAX and one parameter of each kind. Crown and
        /// Inlay both set CementGap to 0.04 for ZR, while Veneer lists ZR without a value. This
        /// gives a two-to-one case for the most-used value, and an EMAX definition with nothing
        /// set.
        /// </summary>
        public const string Sample = @"<WorkParamsDB>
  <MaterialSortOrder><Material>ZR</Material><Material>EMAX</Material></MaterialSortOrder>
  <Materials>
    <Material ShortName=""ZR"" DisplayName=""Zirconia""/>
    <Material ShortName=""EMAX"" DisplayName=""Lithium disilicate""/>
  </Materials>
  <Parameters>
    <RangedParameter ShortName=""CementGap"" Default=""0.05"" Min=""0"" Max=""0.2"" Step=""0.01"" Unit=""mm""/>
    <EnumParameter ShortName=""Layers"" Default=""2""><Value Value=""1"" Keyword=""One""/><Value Value=""2"" Keyword=""Two""/></EnumParameter>
    <TextualParameter ShortName=""Margin"" Default=""Chamfer""><Value ShortName=""Chamfer""/><Value ShortName=""Shoulder""/></TextualParameter>
  </Parameters>
  <WorkTypes>
    <WorkType ShortName=""Crown"">
      <RangedValue Parameter=""CementGap""/><EnumValue Parameter=""Layers""/><TextValue Parameter=""Margin""/>
      <WorkDefinition Material=""ZR""><RangedValue Parameter=""CementGap"" Value=""0.04""/></WorkDefinition>
      <WorkDefinition Material=""EMAX""/>
    </WorkType>
    <WorkType ShortName=""Inlay"">
      <RangedValue Parameter=""CementGap"" Value=""0.08""/><TextValue Parameter=""Margin""/>
      <WorkDefinition Material=""ZR""><RangedValue Parameter=""CementGap"" Value=""0.04""/></WorkDefinition>
    </WorkType>
    <WorkType ShortName=""Veneer"">
      <RangedValue Parameter=""CementGap""/>
      <WorkDefinition Material=""ZR""/>
    </WorkType>
  </WorkTypes>
</WorkParamsDB>";

        /// <summary>Writes the file as WorkParamsDB.xml into a new folder and opens it as the program does.</summary>
        public static string Open(string xml = Sample, string fileName = "WorkParamsDB.xml")
        {
            // The GUID gives each call a folder of its own, so a file from an earlier test is
            // never picked up.
            var folder = Path.Combine(Path.GetTempPath(), "wpct-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, fileName);
            File.WriteAllText(path, xml);
            Helper.ReloadDAOFactory(path);
            return path;
        }
    }

    /// <summary>Answers as the user would: confirms, enters the queued values and fills dialogs through the given action.</summary>
    internal class UserAnswers : IUserInteractionService
    {
        /// <summary>
        /// The answer returned by both confirmation methods.
        /// </summary>
        public bool Confirms = true;
        /// <summary>
        /// Answers consumed in order by the two request methods. Once the queue is empty, they
        /// return null.
        /// </summary>
        public Queue<string> Values = new Queue<string>();
        /// <summary>
        /// Decides what ShowDialog returns and may fill the dialog first. By default it accepts the
        /// dialog unchanged.
        /// </summary>
        public Func<DialogViewModel, bool> OnDialog = vm => true;
        /// <summary>
        /// Collects every error text, so a test can check what was reported.
        /// </summary>
        public List<string> Errors = new List<string>();

        public bool ConfirmDangerousOperation() => Confirms;
        public bool Confirm(string textOrKey) => Confirms;
        public void ShowErrorMessage(string text) => Errors.Add(text);
        public string RequestValueFromUser(string headline) => Values.Count > 0 ? Values.Dequeue() : null;
        /// <summary>
        /// The dequeued answer is used as a key into choices, and the matching value is returned. A
        /// key not in choices throws KeyNotFoundException.
        /// </summary>
        public string RequestMultipleChoiceValueFromUser(string titleKey, Dictionary<string, string> choices) => Values.Count > 0 ? choices[Values.Dequeue()] : null;
        public bool ShowDialog(DialogViewModel viewModel) => OnDialog(viewModel);
        public void ShowAboutDialog() { }
    }
}
