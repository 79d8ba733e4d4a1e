namespace JalviRel.DeviceInterface.ZenviraXCD
{
    /// <summary>
    /// This enum defines the response codes used on an XCD controller
    /// </summary>
    public enum EResponseCode
    {
        /// <summary>
        /// Unknwon response code (or no value provided)
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The reponse code returned if the command was accepted.
        /// </summary>
        Ok = 1,

        /// <summary>
        /// The response code returned if the command was rejected.
        /// </summary>
        Rejected = 2
    }
}
