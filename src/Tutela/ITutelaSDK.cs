using UnityEngine;

namespace Tutela
{
    /// <summary>
    /// Exactly one of Initialized or FailedToInitialize reports the outcome of
    /// InitializeWithApiKey.
    /// </summary>
    public interface ITutelaSDK
    {
        /// <summary>
        /// Initialize the tutela with the given Api Key so the validation of the privacy body can occur.
        /// :param: `apiKey` The ApiKey for Tutela.
        /// </summary>
        /// <param name="apiKey"></param>
        void InitializeWithApiKey(string apiKey);

        /// <summary>
        /// Occurs when Tutela was initialized.
        /// </summary>
        event System.EventHandler Initialized;

        /// <summary>
        /// Occurs when the SDK failed to initialize.
        /// </summary>
        event System.EventHandler<FailedToInitializeEventArgs> FailedToInitialize;
    }
}
