namespace NixService.LongPoll
{
    /// <summary>
    /// Stores types of exception may occur while making long poll request to server
    /// Used to adjust interval duration of failed requests. 
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// Occurs when there are issues with connection to server(server unreachable, bad gateway).
        /// </summary>
        WEB_EXCEPTION,

        /// <summary>
        /// Generic exception occurs when exception other than WebException occurs. 
        /// </summary>
        GENERAL_EXCEPTION
    }
}
