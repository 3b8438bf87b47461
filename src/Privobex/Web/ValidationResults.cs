namespace Privobex.Web
{
    /// <summary>
    /// The outcome of one validation: whether the value passed and the message to show if not.
    /// </summary>
    public sealed class ValidationResults
    {
        public ValidationResults(bool isValid, string message)
        {
            this.IsValid = isValid;
            this.Message = message;
        }

        public bool IsValid { get; }
        public string Message { get; }
    }
}
