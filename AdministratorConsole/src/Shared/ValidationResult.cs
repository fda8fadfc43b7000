/*
 * Carries a validation outcome: whether it passed, a status value, a log message and a message for
 * users. The constructor and all setters are private, so the static factory is the only way to
 * build a result, and outside code cannot change it afterwards.
 */
using AdministratorConsole.Core.Globals;

namespace AdministratorConsole.Models.Shared
{
    public class ValidationResult
    {
        public bool IsValid { get; private set; }
        public ValidationStatusEnum ValidationStatus { get; private set; }
        public string LogMessage { get; private set; }
        public string FriendlyUserMessage { get; private set; }
        private ValidationResult(bool isValid, ValidationStatusEnum validationStatus, string logMessage, string friendlyUserMessage)
        {
            IsValid = isValid;
            LogMessage = logMessage;
            FriendlyUserMessage = friendlyUserMessage;
            ValidationStatus = validationStatus;
        }

        public static ValidationResult CreateValidResult(bool isValid, ValidationStatusEnum statusEnum, string logMessage = null, string friendlyUserMessage = null)
        {
            // Null messages become empty strings, so readers of either message never get null.
            return new ValidationResult(isValid, statusEnum, logMessage ?? string.Empty, friendlyUserMessage ?? string.Empty);
        }
    }
}
