/*
 * Immutable pass/fail outcome carrying a log message. Success leaves ErrorMessage null; Fail sets
 * it.
 */
namespace TaskActions
{
    public class ValidationResult
    {
        public bool IsValid { get; }
        public string LogMessage { get; }
        public string ErrorMessage { get; }

        /// <summary>
        /// Private, so results come only from the two factories.
        /// </summary>
        private ValidationResult(bool isValid, string logMessage, string errorMessage)
        {
            IsValid = isValid;
            LogMessage = logMessage;
            ErrorMessage = errorMessage;
        }

        public static ValidationResult Success(string logMessage) =>
            new ValidationResult(true, logMessage, null);

        public static ValidationResult Fail(string logMessage, string errorMessage) =>
            new ValidationResult(false, logMessage, errorMessage);
    }
}
