/*
 * Keeps one process-wide error code in a static field: callers record it with Set, reset it with
 * Clear and turn it into a message with GetError. Because the field is static, every user of the
 * class shares the same last code.
 */
namespace Seltetec.Targets
{
    public class ERRORS_CODE_BPC
    {
        public const byte ERROR_NONE = 0;
        public const byte ERROR_POWER_ON = 1;
        public const byte ERROR_TIMEOUT = 100;

        protected static byte errorCore = ERROR_NONE;

        public static byte ErrorCode
        {
            get
            {
                return errorCore;
            }
        }
        public static void Set(byte _errorcode)
        {
            errorCore = _errorcode;
        }
        public static void Clear()
        {
            errorCore = ERROR_NONE;
        }
        public static string GetError()
        {
            string _error = string.Empty;

            // ERROR_NONE and any code without its own case, such as 50, both map to the same
            // code-0 text.
            switch (errorCore)
            {
                case ERROR_NONE:
                    _error = "Unknown error!. Code 0";
                    break;

                case ERROR_POWER_ON:
                    _error = "Error when channel power on !. Code 1";
                    break;
                case ERROR_TIMEOUT:
                    _error = "Error. No power on confirmation in time!. Code 100.";
                    break;
                default:
                    _error = "Unknown error!. Code 0";
                    break;

            }

            return _error;
        }
    }
}
