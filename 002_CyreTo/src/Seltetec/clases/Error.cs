using System;

namespace Seltetec.clases
{
    /// <summary>
    /// Result of an operation: an error code (0 = OK) and a message. A new object is OK.
    /// </summary>
    public class Error
    {
        protected int errorCode = 0;
        protected String errorMessage = String.Empty;

        public Error()
        {
        }

        public bool HasError { get { return errorCode != 0; } }

        public bool IsOk { get { return !HasError; } }

        /// <summary>
        /// Payload carried with the result.
        /// </summary>
        public object ReturnObject { get; set; }

        public void setErrorCode(int _code)
        {
            errorCode = _code;
        }

        public int getErrorCode()
        {
            return errorCode;
        }

        /// <summary>
        /// Marks the result as failed (code -1) and keeps the exception's message.
        /// </summary>
        public void setError(Exception _ex)
        {
            errorCode = -1;
            errorMessage = _ex.Message;
        }

        /// <summary>
        /// Same as setError, returning this object.
        /// </summary>
        public Error GetError(Exception _ex)
        {
            setError(_ex);
            return this;
        }

        /// <summary>
        /// The message of the error; for a bare code, "Error: code".
        /// </summary>
        public String getError()
        {
            if (!String.IsNullOrEmpty(errorMessage))
                return errorMessage;
            return HasError ? String.Format("Error: {0}", errorCode) : String.Empty;
        }

        public void Reset()
        {
            errorCode = 0;
            errorMessage = String.Empty;
            ReturnObject = null;
        }
    }
}
