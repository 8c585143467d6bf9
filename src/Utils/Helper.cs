/*
 * Provides shared static helpers for the work-parameter configuration tool: reading work
 * parameters out of a dental project file, checking numeric and naming input, formatting byte
 * sizes, holding the current work-parameter database and its DAO factory, and deep-copying work
 * definitions. Each validator that fails sends a warning text through the MVVM Light default
 * messenger under SHOW_WARNING_MESSAGE_BOX_TOKEN and returns false. The warning goes to whichever
 * recipient is registered for that token. The DAO factory and the database path are static state
 * that ReloadDAOFactory replaces together.
 */
using DentalConfig;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using DentalDB.Base.WorkParameters.DAO;
using DentalDB.Base.WorkParameters.Model;
using System.IO;
using DentalDB.DataAccess.Model;
using DentalDB.DentalObjects.Utils;
using DentalConfig.Utils;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using DentalDB.Base.WorkParameters.Model.Materials;
using System.Text.RegularExpressions;
using DentalDB.DentalObjects.Model.Treatment;

namespace WorkParamConfigToolWPF.Utils {
    public class Helper {
        public const string WORK_PARAM_DB_PREFIX = "WorkParamsDB-";
        public const string WORK_PARAM_DB_SUFFIX = ".xml";

        /// <summary>
        /// The string constants from here on are MVVM Light messenger tokens, so a sender and its
        /// recipients only meet when both use the same token.
        /// </summary>
        public const string WORK_PARAM_DB_CHANGED_TOKEN = "work_param_db_changed";
        public const string COPY_MATERIAL_NAME_TOKEN = "copy_material_name";
        public const string COPY_SELECTED_MATERIAL_NAME_TOKEN = "copy_selected_material_name";
        public const string ENTER_DEPENDENT_PARAMETER_NAME_TOKEN = "enter_dependent_parameter_name";
        public const string ENTER_DEPENDENT_PARAMETER_VALUE_NAME_TOKEN = "enter_dependent_parameter_value_name";
        public const string DEPENDENT_PARAMETER_HIDDEN_CHANGED_TOKEN = "dependent_parameter_hidden_changed";
        public const string COPY_WORK_PARAMS_DB_NAME_TOKEN = "copy_work_params_db_name";
        public const string CREATE_WORK_PARAMS_DB_NAME_TOKEN = "create_work_params_db_name";
        public const string RELOAD_PARAMETERS_TOKEN = "reload_parameters";
        public const string DISCARD_UNSAVED_CHANGES_CONFIRMED_TOKEN = "discard_unsaved_changes_confirmed";
        public const string CANCEL_ON_UNSAVED_CHANGES_TOKEN = "cancel_on_unsaved_changes";
        public const string RESET_LAST_MATERIAL_EDITED_TOKEN = "reset_last_material_edited";
        public const string DELETE_PARAMETER_CONFIRMED_TOKEN = "delete_base_parameter_confirmed";
        public const string NEW_DEPENDENT_PARAMETER_SHORT_NAME_TOKEN = "new_dependent_parameter_short_name";
        public const string SHOW_COPY_MATERIAL_NAME_TOKEN = "show_copy_material_name";
        public const string SHOW_MESSAGE_BOX_TOKEN = "show_message_box";
        public const string SHOW_WARNING_MESSAGE_BOX_TOKEN = "show_warning_message_box";
        public const string SHOW_ERROR_MESSAGE_BOX_TOKEN = "show_error_message_box";
        public const string OPEN_EXPLORER_TOKEN = "open_explorer";

        /// <summary>
        /// Built lazily by the DAOFactory property, and replaced by ReloadDAOFactory.
        /// </summary>
        private static DAOFactory _daoFactory;
        /// <summary>
        /// Stays null until ReloadDAOFactory has run at least once.
        /// </summary>
        private static string _currentWorkParamsDBPath;

        /// <summary>
        /// Returns null on every failure and logs it to the console instead of throwing. A failure
        /// can be an unreadable file, a bad XPath, a missing WorkParams element or content that
        /// cannot be decoded.
        /// </summary>
        public static byte[] GetWorkParamsFromDentalProject(string fileName)
        {
            XDocument theDoc = null;
            try
            {
                theDoc = XDocument.Load(fileName, LoadOptions.PreserveWhitespace);
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred loading dentalproject file:" + fileName);
                Console.WriteLine(ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(e));
                return null;
            }

            XElement workParamsElem = null;
            string xpath = @"/Treatment/WorkParams";
            try
            {
                workParamsElem = theDoc.XPathSelectElement(xpath);
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred catching work params data from path:" + xpath);
                Console.WriteLine(ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(e));
                return null;
            }

            byte[] workParams = null;
            try
            {
                // If the XPath matched nothing, workParamsElem is null and this line throws. The
                // catch below turns that into a null result as well.
                workParams = workParamsElem.Value.ConvertBase64ArchiveToBytes(false);
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred parsing work params data.");
                Console.WriteLine(ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(e));
                return null;
            }

            return workParams;
        }

        #region Value validation

        /// <summary>
        /// Accepts a letter or underscore followed by word characters, so "_a1" passes and "1a" or
        /// "a-b" fail. Regex.IsMatch throws on a null input.
        /// </summary>
        public static bool IsValidDependentTextualParameterShortName(string shortName)
        {
            return Regex.IsMatch(shortName, @"^[_a-zA-Z](\w)*$");
        }

        public static bool ValidateNumericParameterValue(decimal? value, decimal minValue, decimal maxValue)
        {
            // A null value makes both lifted comparisons false, so null counts as valid here.
            if (value < minValue || value > maxValue)
            {
                var message = string.Format(ViewHelper.GetTranslation("WorkParamConfigToolWPF.InvalidNumericValue"), value, minValue, maxValue);
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks first that the range itself is ordered, and only then that the current value is
        /// not below the new minimum. A null value passes the second check.
        /// </summary>
        public static bool ValidateNumericParameterMinValue(decimal? value, decimal minValue, decimal maxValue)
        {
            if (minValue > maxValue)
            {
                string message = string.Format(ViewHelper.GetTranslation("WorkParamConfigToolWPF.InvalidNumericMinValue"), minValue, maxValue);
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }

            if (minValue > value)
            {
                var message = "WorkParamConfigToolWPF.InvalidNumericMinValueTwo";
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }

            return true;
        }

        public static bool ValidateNumericParameterMaxValue(decimal? value, decimal minValue, decimal maxValue)
        {
            if (minValue > maxValue)
            {
                string message = string.Format(ViewHelper.GetTranslation("WorkParamConfigToolWPF.InvalidNumericMaxValue"), maxValue, minValue);
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }

            if (maxValue < value)
            {
                var message = "WorkParamConfigToolWPF.InvalidNumericMaxValueTwo";
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts min 0, max 10, step 2.5, because 10 % 2.5 is 0. It rejects step 3, because 10 %
        /// 3 is 1. Equal bounds with step 0 are accepted.
        /// </summary>
        public static bool ValidateNumericParameterStepSize(decimal minValue, decimal maxValue, decimal stepSize)
        {
            if (stepSize < 0)
            {
                var message = "WorkParamConfigToolWPF.InvalidNumericStepSize";
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }

            if (minValue + stepSize > maxValue)
            {
                var message = "WorkParamConfigToolWPF.InvalidNumericStepSizeTwo";
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }

            var range = maxValue - minValue;
            // A zero step is only allowed for an empty range, and a positive step only when it
            // divides the range exactly.
            if ((range > 0 && stepSize == 0) || (range == 0 && stepSize > 0) || (stepSize > 0 && range % stepSize != 0))
            {
                var message = "WorkParamConfigToolWPF.InvalidNumericStepSizeThree";
                Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A step of zero or less skips the check, so every value matches.
        /// </summary>
        public static bool IsNumericParameterValueMatchStepSize(decimal? value, decimal minValue, decimal stepSize)
        {
            if (stepSize > 0)
            {
                var dividend = (value - minValue) / stepSize;
                // Keeps the int cast below from overflowing on very large or very small quotients.
                if (dividend > int.MaxValue || dividend < int.MinValue)
                {
                    Messenger.Default.Send(new NotificationMessage("WorkParamConfigToolWPF.InvalidNumericStepSize"), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                    return false;
                }

                // Math.Truncate rounds toward zero. For a value below the minimum the quotient is
                // negative, so the correction can land under minValue, and the clamp below catches
                // that.
                int floorValue = (int)Math.Truncate((decimal)dividend);
                var corrected = minValue + (floorValue * stepSize);
                // With min 1, step 0.5 and value 2.3, the dividend is 2.6, the truncated value is
                // 2 and the suggested value is 2.0. With value 0.3, the dividend is -1.4, the
                // truncated value is -1 and the suggestion 0.5 is clamped to 1.
                if (dividend != floorValue)
                {
                    if (corrected < minValue)
                    {
                        corrected = minValue;
                    }
                    var message = string.Format(ViewHelper.GetTranslation("WorkParamConfigToolWPF.InvalidNumericValueMatchStepSize"), corrected);
                    Messenger.Default.Send(new NotificationMessage(message), SHOW_WARNING_MESSAGE_BOX_TOKEN);
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Conversion of units

        /// <summary>
        /// Scales by powers of 1024 and keeps the sign. For example, 1536 gives "1.5KB" and -2048
        /// gives "-2KB". The decimal separator follows the current culture.
        /// </summary>
        public static string BytesToString(long byteCount)
        {
            var suf = new[] { "B", "KB", "MB", "GB", "TB", "PB", "EB" };
            if (byteCount == 0)
            {
                return "0" + suf[0];
            }
            long bytes = Math.Abs(byteCount);
            // The floor of log base 1024 picks the unit. 1536 gives 1.06, which floors to 1, which
            // selects KB. Zero is returned early above because its logarithm is negative infinity.
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double scaled = Math.Round(bytes / Math.Pow(1024, place), 1);
            return (Math.Sign(byteCount) * scaled) + suf[place];
        }

        #endregion

        /// <summary>
        /// Created on first access from whatever WorkParamsInfo.Default holds at that moment. Later
        /// changes to Default only take effect through ReloadDAOFactory.
        /// </summary>
        public static DAOFactory DAOFactory
        {
            get
            {
                if (_daoFactory == null)
                {
                    _daoFactory = DAOFactory.CreateFromWorkParams(WorkParamsInfo.Default);
                }
                return _daoFactory;
            }
        }

        /// <summary>
        /// A bare file name with no directory is resolved inside the application config directory.
        /// Any other path is used as given.
        /// </summary>
        public static void ReloadDAOFactory(string path)
        {
            if (string.IsNullOrEmpty(Path.GetDirectoryName(path)))
            {
                _currentWorkParamsDBPath = Path.Combine(DentalDB.Config.ApplicationSettings.ConfigDir, Path.GetFileName(path));
            }
            else
            {
                _currentWorkParamsDBPath = path;
            }

            // Default is replaced before the factory is rebuilt, because the factory is created
            // from Default.
            WorkParamsInfo.Default = WorkParamsInfoHelper.FromFile(_currentWorkParamsDBPath, true, true);
            _daoFactory = DAOFactory.CreateFromWorkParams(WorkParamsInfo.Default);
        }

        public static string GetWorkParamsDBPath()
        {
            return _currentWorkParamsDBPath;
        }

        #region Clone objects

        /// <summary>
        /// Only WorkDefinition instances are deep-copied, by a BinaryFormatter round trip through
        /// memory. Every other type, and null, gives an ArgumentException error result without
        /// throwing.
        /// </summary>
        public static OpResult<T> Clone<T>(T RealObject)
        {
            Exception ex = null;
            if (RealObject is WorkDefinition)
            {
                using (Stream objectStream = new MemoryStream())
                {
                    try
                    {
                        var formatter = new BinaryFormatter();
                        formatter.Serialize(objectStream, RealObject);
                        // The stream must be rewound, or Deserialize would start reading at its
                        // end.
                        objectStream.Seek(0, SeekOrigin.Begin);

                        return OpResult.FromSuccess((T)formatter.Deserialize(objectStream));
                    }
                    catch (SerializationException e)
                    {
                        ErrorReporting.HandleException(e, $"Cloning of the object of type {typeof(T).FullName} due to serialization issues");
                        ex = e;
                    }
                    catch (Exception e)
                    {
                        ErrorReporting.HandleException(e, $"Cloning of the object of type {typeof(T).FullName} due to generic issues");
                        ex = e;
                    }
                }
                // Reached only after one of the catches above. At that point the failure has been
                // reported and its exception is carried in the result.
                return OpResult.FromError<T>(ex);
            }
            return OpResult.FromError<T>(new ArgumentException("Not supported type: " + typeof(T).FullName));
        }

        #endregion
    }
}
