/*
 * Backs an edit dialog for one textual material parameter value. The constructor seeds named
 * dialog properties for the short name, category and background brush from the model, and the name
 * is both required and unique. UpdateModel later copies those properties back onto the same model
 * instance. The background tab is shown only for the three color-split display modes of the
 * value's material property.
 */
using DentalDB.Base.WorkParameters.Model.Materials;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects.Model.Treatment.Parameters;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using WorkParamConfigToolWPF.Utils;
using WorkParamConfigToolWPF.ViewModel.Forms;

namespace WorkParamConfigToolWPF.ViewModel
{
    internal class MaterialParameterValueEditorViewModel : EditorDialogViewModel
    {
        private readonly TextualMaterialParameterValue _model;

        public MaterialParameterValueEditorViewModel( string title, TextualMaterialParameterValue model,
                                                      IEnumerable< TextualMaterialParameterValue > allValues,
                                                      ICollection< Category > categories )
               : base( title )
        {
            _model = model;
            Categories = categories;

            // Uniqueness compares against every other value in allValues by reference, so the
            // edited model keeping its own unchanged name passes, while renaming it to a name
            // another value already has fails validation.
            Property( "Value", _model.ShortName, setup => setup.Required( "WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueIsRequired", "", null ).Validate(
                                                         "WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeUnique",
                                                         x => ! allValues.Any( p => p.ShortName == x && p != _model ) ) );

            Property( "SelectedCategory", _model.Category );

            Property( "Background", ParameterValueMetadataHelper.GetBackgroundBrush( _model.Metadata ) );

            IsBackgroundTabVisible = model.Parameter.MaterialProperty.ParameterDisplayMode == ParameterDisplayMode.ColorSplitVertical || model.Parameter.MaterialProperty.ParameterDisplayMode == ParameterDisplayMode.ColorSplitHorisontal ||
                                     model.Parameter.MaterialProperty.ParameterDisplayMode == ParameterDisplayMode.ColorSplitChamfer;
        }

        public ICollection< Category > Categories { get; private set; }

        public bool IsBackgroundTabVisible { get; private set; }

        /// <summary>
        /// Writes into the instance passed to the constructor and returns that same object; it does
        /// not rerun the dialog's validation itself.
        /// </summary>
        public TextualMaterialParameterValue UpdateModel()
        {
            _model.ShortName = Get< string >( "Value" );
            _model.Category = Get< Category >( "SelectedCategory" );
            // Metadata is rebuilt from the edited brush and the module restriction the value already
            // has, which this dialog does not edit.
            _model.Metadata = ParameterValueMetadataHelper.EnsureMetadata( _model.Metadata.GetRequiredModuleName(), Get< LinearGradientBrush >( "Background" ) );
            _model.TranslatableDescription.Translate( WorkParamsInfo.Default );

            return _model;
        }
    }
}
