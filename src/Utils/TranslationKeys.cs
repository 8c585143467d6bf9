/*
 * Holds a fixed table of dotted string keys as compile-time constants, so callers anywhere in the
 * assembly refer to a text entry through a named constant instead of repeating the literal.
 * Because each member is const, its value is copied into every use site at compile time, and it
 * can serve as an attribute argument or a switch case label. The class is static and internal, so
 * it has no state, no instances and no callers outside this assembly. All keys share the
 * WorkParamConfigToolWPF prefix except five: the three generic titles, CANCEL and EDIT.
 */
namespace WorkParamConfigToolWPF.Utils
{
    internal static class TranslationKeys
    {
        /// <summary>
        /// Window titles for four editor areas; each value follows the pattern tool prefix, area
        /// name, then .Title.
        /// </summary>
        public const string TITLE_CUSTOM_INFO_FIELDS = "WorkParamConfigToolWPF.CustomInfoFields.Title";
        public const string TITLE_MATERIAL_PROPERTIES = "WorkParamConfigToolWPF.MaterialProperties.Title";
        public const string TITLE_MATERIAL_LIST_LAYOUT = "WorkParamConfigToolWPF.MaterialListLayout.Title";
        public const string TITLE_TREATMENT_PARAMETERS = "WorkParamConfigToolWPF.TreatmentParameters.Title";
        /// <summary>
        /// These three generic titles carry no tool prefix, unlike the entries above, so each value
        /// is just a category followed by .Title.
        /// </summary>
        public const string TITLE_ERROR = "Error.Title";
        public const string TITLE_WARNING = "Warning.Title";
        public const string TITLE_INFORMATION = "Information.Title";
        /// <summary>
        /// Holds the same string as WORKTYPE_EDITOR_CREATE_DEPENDENT_PARAMETER further down, so
        /// both constants yield one identical value; editing only one of them makes the two
        /// diverge.
        /// </summary>
        public const string TITLE_DEPENDENT_PARAMETER = "WorkParamConfigToolWPF.WorkParameterEditor.CreateDependentParameter";
        public const string TITLE_DEPENDENT_PARAMETER_VALUE = "WorkParamConfigToolWPF.WorkParameterEditor.CreateDependentParameterValue";

        /// <summary>
        /// Headline keys for add, edit and copy views; each add and edit pair differs only in the
        /// verb segment, for example AddMaterial versus EditMaterial, and each value ends in
        /// .Headline.
        /// </summary>
        public const string HEADLINE_COPY_MATERIAL = "WorkParamConfigToolWPF.CopyMaterial.Headline";
        public const string HEADLINE_EDIT_WORK_TYPE = "WorkParamConfigToolWPF.EditWorkType.Headline";
        public const string HEADLINE_ADD_WORK_TYPE = "WorkParamConfigToolWPF.AddWorkType.Headline";
        public const string HEADLINE_EDIT_MATERIAL = "WorkParamConfigToolWPF.EditMaterial.Headline";
        public const string HEADLINE_ADD_MATERIAL = "WorkParamConfigToolWPF.AddMaterial.Headline";
        public const string HEADLINE_EDIT_PARAMETER = "WorkParamConfigToolWPF.EditParameter.Headline";
        public const string HEADLINE_ADD_PARAMETER = "WorkParamConfigToolWPF.AddParameter.Headline";
        public const string HEADLINE_COPY_WORK_PARAMS_DB = "WorkParamConfigToolWPF.CopyWorkParamsDB.Headline";
        /// <summary>
        /// From here the HEADLINE_ names no longer mirror the value pattern above: these two point
        /// into WorkParameterEditor without a .Headline ending, and the next one ends in Headline
        /// joined to the last segment without a dot.
        /// </summary>
        public const string HEADLINE_DEPENDENT_PARAMETER_SHORT_NAME = "WorkParamConfigToolWPF.WorkParameterEditor.NewDependentParameterShortName";
        public const string HEADLINE_DEPENDENT_PARAMETER_VALUE_SHORT_NAME = "WorkParamConfigToolWPF.WorkParameterEditor.NewDependentParameterValueShortName";
        public const string HEADLINE_ADD_REMOVE_RESTORATION_SPECIFIC_DEFAULTS = "WorkParamConfigToolWPF.MaterialWorkTypeParameters.AddRestorationSpecificDefaultsHeadline";

        /// <summary>
        /// Numeric validation messages; the _TWO and _THREE variants are separate strings with
        /// their own Two and Three suffixes, not derived from the base key, so choosing a variant
        /// means choosing its constant.
        /// </summary>
        public const string INVALID_NUMERIC_VALUE = "WorkParamConfigToolWPF.InvalidNumericValue";
        public const string INVALID_NUMERIC_MIN_VALUE = "WorkParamConfigToolWPF.InvalidNumericMinValue";
        public const string INVALID_NUMERIC_MIN_VALUE_TWO = "WorkParamConfigToolWPF.InvalidNumericMinValueTwo";
        public const string INVALID_NUMERIC_MAX_VALUE = "WorkParamConfigToolWPF.InvalidNumericMaxValue";
        public const string INVALID_NUMERIC_MAX_VALUE_TWO = "WorkParamConfigToolWPF.InvalidNumericMaxValueTwo";
        public const string INVALID_NUMERIC_STEP_SIZE = "WorkParamConfigToolWPF.InvalidNumericStepSize";
        public const string INVALID_NUMERIC_STEP_SIZE_TWO = "WorkParamConfigToolWPF.InvalidNumericStepSizeTwo";
        public const string INVALID_NUMERIC_STEP_SIZE_THREE = "WorkParamConfigToolWPF.InvalidNumericStepSizeThree";
        public const string INVALID_NUMERIC_VALUE_MATCH_STEP_SIZE = "WorkParamConfigToolWPF.InvalidNumericValueMatchStepSize";
        /// <summary>
        /// Placed with the numeric group, though its value concerns a material info page URL rather
        /// than a number.
        /// </summary>
        public const string INVALID_MATERIAL_INFO_PAGE_URL = "WorkParamConfigToolWPF.InvalidMaterialInfoPageUrl";

        /// <summary>
        /// CANCEL is a bare single-segment value with no prefix, while CANCEL_DESCRIPTION sits
        /// under the tool prefix, so the two names pair up but their values do not share a
        /// namespace.
        /// </summary>
        public const string CANCEL = "Cancel";
        public const string CANCEL_DESCRIPTION = "WorkParamConfigToolWPF.CancelDescription";
        /// <summary>
        /// EDIT is the only value in the table under a DentalDB.UI.Global prefix instead of this
        /// tool's prefix.
        /// </summary>
        public const string EDIT = "DentalDB.UI.Global.Edit";
        public const string NOTHING_SELECTED = "WorkParamConfigToolWPF.UI.NothingSelected";
        public const string NO_ITEMS_AVAILABLE = "WorkParamConfigToolWPF.UI.NoItemsAvailable";

        public const string CONFIRM_DANGEROUS_OPERATION = "WorkParamConfigToolWPF.ConfirmDangerousOperation";
        public const string CONFIRM_OVERWRITE_ALL_MATERIALS = "WorkParamConfigToolWPF.ConfirmOverwriteAllMaterials";
        /// <summary>
        /// The constant name includes USED but the value is ConfirmDeleteMaterialImage; callers
        /// receive the value, so the name alone does not show the exact string produced.
        /// </summary>
        public const string CONFIRM_DELETE_USED_MATERIAL_IMAGE = "WorkParamConfigToolWPF.ConfirmDeleteMaterialImage";
        public const string CONFIRM_REMOVE_WORKTYPE_FROM_MATERIAL = "WorkParamConfigToolWPF.ConfirmRemoveWorkTypeFromMaterial";
        public const string CONFIRM_REMOVE_WORKTYPE_FROM_PARAMETER = "WorkParamConfigToolWPF.ConfirmRemoveWorkTypeFromParameter";

        /// <summary>
        /// CONTINUE sits under a UI segment while the save and discard entries do not; SAVE_CHANGES
        /// and DISCARD_CHANGES each come with a _DESCRIPTION companion, and DISCARD_CHANGES also
        /// has a _MESSAGE entry.
        /// </summary>
        public const string CONTINUE = "WorkParamConfigToolWPF.UI.Continue";
        public const string SAVE_CHANGES = "WorkParamConfigToolWPF.SaveChanges";
        public const string SAVE_CHANGES_DESCRIPTION = "WorkParamConfigToolWPF.SaveChangesDescription";
        public const string DISCARD_CHANGES = "WorkParamConfigToolWPF.DiscardChanges";
        public const string DISCARD_CHANGES_DESCRIPTION = "WorkParamConfigToolWPF.DiscardChangesDescription";
        public const string DISCARD_CHANGES_MESSAGE = "WorkParamConfigToolWPF.DiscardChangesMessage";

        /// <summary>
        /// General validation and status messages; each value here is a single segment under the
        /// tool prefix, except MATERIAL_COPY_FAILED and LOAD_WORK_PARAMS_DB_HEADLINE, which add a
        /// Material or UI segment.
        /// </summary>
        public const string INVALID_DATA = "WorkParamConfigToolWPF.InvalidData";
        public const string MATERIAL_COPY_FAILED = "WorkParamConfigToolWPF.Material.CopyFailed";
        public const string MATERIAL_EXISTS = "WorkParamConfigToolWPF.MaterialExists";
        public const string WORK_TYPE_EXISTS = "WorkParamConfigToolWPF.WorkTypeExists";
        public const string CUSTOM_INFO_FIELD_EXISTS = "WorkParamConfigToolWPF.CustomInfoFieldExists";
        public const string CUSTOM_INFO_FIELD_EMPTY = "WorkParamConfigToolWPF.CustomInfoFieldEmpty";
        public const string SOME_MATERIAL_PARAMETERS_EMPTY = "WorkParamConfigToolWPF.SomeMaterialParametersEmpty";
        public const string CANT_DELETE_DEFAULT_VALUE = "WorkParamConfigToolWPF.CantDeleteDefaultValue";
        public const string VALUE_EXISTS = "WorkParamConfigToolWPF.ValueExists";
        public const string CATEGORY_EXISTS = "WorkParamConfigToolWPF.CategoryExists";
        public const string CATEGORY_NAME_CANNOT_BE_NULL = "WorkParamConfigToolWPF.CategoryNameCannotBeNull";
        public const string MATERIAL_IMAGES_EXPORTED = "WorkParamConfigToolWPF.MaterialImagesExported";
        public const string PROVIDE_SOME_VALUE = "WorkParamConfigToolWPF.ProvideSomeValue";
        public const string TEXTUAL_PARAMETER_EXISTS = "WorkParamConfigToolWPF.TextualParameterExists";
        public const string UNIT_MUST_BE_SET = "WorkParamConfigToolWPF.UnitMustBeSet";
        /// <summary>
        /// PARAM_CANT_BE_EMPTY yields ParameterNameCantBeEmpty, with Name present in the value but
        /// not in the constant.
        /// </summary>
        public const string PARAM_CANT_BE_EMPTY = "WorkParamConfigToolWPF.ParameterNameCantBeEmpty";
        public const string PARAM_EXISTS = "WorkParamConfigToolWPF.ParameterExists";
        public const string VALUE_IS_IN_USE = "WorkParamConfigToolWPF.ValueIsInUse";
        public const string VALUE_IN_USE_WORK_TYPE_LIST = "WorkParamConfigToolWPF.ValueInUseWorkTypeList";
        public const string VALUE_IN_USE_MATERIAL_LIST = "WorkParamConfigToolWPF.ValueInUseMaterialList";
        /// <summary>
        /// The database keys below mix WorkParamsDB and WorkParamDB in their values, so one value
        /// cannot be inferred from a sibling's spelling.
        /// </summary>
        public const string WORK_PARAMS_DB_EXISTS = "WorkParamConfigToolWPF.WorkParamsDBExists";
        public const string WORK_PARAMS_DB_EMPTY = "WorkParamConfigToolWPF.WorkParamsDBEmpty";
        public const string LOAD_WORK_PARAMS_DB_HEADLINE = "WorkParamConfigToolWPF.UI.LoadWorkParamDBDialogHeadline";
        public const string WORK_PARAMS_DB_LOAD_ERROR = "WorkParamConfigToolWPF.WorkParamDBLoadError";
        public const string WORK_PARAMS_DB_LARGE_WARNING = "WorkParamConfigToolWPF.WorkParamDBLargeWarning";

        /// <summary>
        /// Both values sit under a CompressedImageComparer segment that the constant names leave
        /// out.
        /// </summary>
        public const string SOURCE_IMAGE = "WorkParamConfigToolWPF.CompressedImageComparer.SourceImageHeadline";
        public const string COMPRESSED_IMAGE = "WorkParamConfigToolWPF.CompressedImageComparer.CompressedImageHeadline";

        /// <summary>
        /// Short name checks for dependent parameters: the first value ends in Exists and the
        /// second in InvalidCharacter.
        /// </summary>
        public const string DEPENDENT_PARAMETER_SHORT_NAME_EXISTS = "WorkParamConfigToolWPF.WorkParameterEditor.DependentParameterShortNameExists";
        public const string DEPENDENT_PARAMETER_SHORT_NAME_INVALID_CHARACTER = "WorkParamConfigToolWPF.WorkParameterEditor.DependentParameterShortNameInvalidCharacter";

        // MaterialWorkTypeParametersView
        public const string MATERIAL_WORKTYPE_PARAMETERS_MATERIAL_DEFAULT = "WorkParamConfigToolWPF.MaterialWorkTypeParameters.MaterialDefault";
        public const string MATERIAL_WORKTYPE_PARAMETERS_PARAMETER_INFO = "WorkParamConfigToolWPF.MaterialWorkTypeParameters.ParameterInfo";
        public const string MATERIAL_WORKTYPE_PARAMETERS_COPY_SHORTNAME = "WorkParamConfigToolWPF.MaterialWorkTypeParameters.CopyShortNameAction";
        public const string MATERIAL_WORKTYPE_PARAMETERS_USE_VALUE_AS_DEFAULT = "WorkParamConfigToolWPF.MaterialWorkTypeParameters.UseValueAsDefault";
        /// <summary>
        /// The two confirm entries differ in scope: the first names a single specific value, the
        /// second the deselected specific values as a group.
        /// </summary>
        public const string MATERIAL_WORKTYPE_PARAMETERS_CONFIRM_REMOVE_SPECIFIC_VALUE = "WorkParamConfigToolWPF.MaterialWorkTypeParameters.ConfirmRemoveSpecificValue";
        public const string MATERIAL_WORKTYPE_PARAMETERS_CONFIRM_REMOVE_DESELECTED_SPECIFIC_VALUES = "WorkParamConfigToolWPF.MaterialWorkTypeParameters.ConfirmRemoveDeselectedSpecificValues";

        // WorkTypeEditorParameterItem
        public const string WORKTYPE_EDITOR_NEW_TEXTUAL_VALUE = "WorkParamConfigToolWPF.WorkParameterEditor.NewTextualValue";
        public const string WORKTYPE_EDITOR_NEW_NUMERIC_VALUE = "WorkParamConfigToolWPF.WorkParameterEditor.NewNumericValue";
        public const string WORKTYPE_EDITOR_EDIT_PARAMETER_VALUE = "WorkParamConfigToolWPF.WorkParameterEditor.EditParameterValue";
        public const string WORKTYPE_EDITOR_NEW_DEPENDENT_PARAMETER = "WorkParamConfigToolWPF.WorkParameterEditor.NewDependentParameter";
        public const string WORKTYPE_EDITOR_EDIT_DEPENDENT_PARAMETER = "WorkParamConfigToolWPF.WorkParameterEditor.EditDependentParameter";
        public const string WORKTYPE_EDITOR_CREATE_DEPENDENT_PARAMETER = "WorkParamConfigToolWPF.WorkParameterEditor.CreateDependentParameter";
        /// <summary>
        /// Validation keys come in required, character-class and uniqueness variants for name,
        /// value and keyword; the keyword has no character-class entry, and the value's
        /// character-class entry is numeric rather than alphanumeric.
        /// </summary>
        public const string WORKTYPE_EDITOR_PARAMETER_NAME_IS_REQUIRED = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameIsRequired";
        public const string WORKTYPE_EDITOR_PARAMETER_NAME_SHOULD_BE_ALFA_NUMERIC = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameShouldBeAlfaNumeric";
        public const string WORKTYPE_EDITOR_PARAMETER_NAME_SHOULD_BE_UNIQUE = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterNameShouldBeUnique";
        public const string WORKTYPE_EDITOR_PARAMETER_VALUE_IS_REQUIRED = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueIsRequired";
        public const string WORKTYPE_EDITOR_PARAMETER_VALUE_SHOULD_BE_NUMERIC = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeNumeric";
        public const string WORKTYPE_EDITOR_PARAMETER_VALUE_SHOULD_BE_UNIQUE = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterValueShouldBeUnique";
        public const string WORKTYPE_EDITOR_PARAMETER_KEYWORD_IS_REQUIRED = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterKeywordIsRequired";
        public const string WORKTYPE_EDITOR_PARAMETER_KEYWORD_SHOULD_BE_UNIQUE = "WorkParamConfigToolWPF.WorkParameterEditor.ParameterKeywordShouldBeUnique";
        public const string WORKTYPE_EDITOR_PARAMETER_INVALID_LENGTH_VALUE = "WorkParamConfigToolWPF.WorkParameterEditor.InvalidLengthValue";
        public const string WORKTYPE_EDITOR_REQUIRED_MODULE_SHOULD_BE_ALFA_NUMERIC = "WorkParamConfigToolWPF.WorkParameterEditor.RequiredModuleShouldBeAlfaNumeric";

        // MaterialEditor
        public const string MATERIAL_EDITOR_NO_WORKTYPES_SELECTED_WARNING = "WorkParamConfigToolWPF.MaterialEditor.NoWorkTypesSelectedWarning";
        public const string MATERIAL_EDITOR_DISPLAY_NAME_LABEL = "WorkParamConfigToolWPF.MaterialEditor.DisplayNameLabel";
        public const string MATERIAL_EDITOR_DISPLAY_NAME_DESCRIPTION = "WorkParamConfigToolWPF.MaterialEditor.DisplayNameDescription";
        public const string MATERIAL_EDITOR_NEW_PARAMETER_VALUE = "WorkParamConfigToolWPF.MaterialEditor.NewParameterValue";
        public const string MATERIAL_EDITOR_EDIT_PARAMETER_VALUE = "WorkParamConfigToolWPF.MaterialEditor.EditParameterValue";

        // MaterialConfigurationPropertyEditor
        public const string MATERIAL_CONFIGURATION_PROPERTY_EDITOR_EDIT_TITLE = "WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.EditTitle";
        public const string MATERIAL_CONFIGURATION_PROPERTY_EDITOR_EDIT_DEFAULT_TITLE = "WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.EditDefaultTitle";
        public const string MATERIAL_CONFIGURATION_PROPERTY_EDITOR_NAME_ERROR = "WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.NameError";
        public const string MATERIAL_CONFIGURATION_PROPERTY_EDITOR_HELPLINK_ERROR = "WorkParamConfigToolWPF.MaterialConfigurationPropertyEditor.HelpLinkError";
    }
}
