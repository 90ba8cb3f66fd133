namespace NixService.LongPoll
{
    /// <summary>
    /// Provides interface to use CometTail functionality.
    /// </summary>
    public interface ICometTail
    {
        /// <summary>
        /// Gets or sets interval in milliseconds between poll requests.
        /// </summary>
        int ReadTimeout { get; set; }

        /// <summary>
        /// Called when thread stops. Performs any custom teardown operation.
        /// </summary>
        void OnThreadStop();
    }
}
