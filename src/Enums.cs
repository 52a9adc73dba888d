/// <summary>
///     Available regions of the cloud service
/// </summary>
public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    /// <summary>
    /// au is listed after none but numbered 5, so none stays 4.
    /// </summary>
    au = 5,
    none = 4
}

/// <summary>
///     Low level state of the connection
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

/// <summary>
///     Options for optional custom authentication
/// </summary>
public enum CustomAuthenticationType : byte
{
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    /// <summary>
    /// None is 255, well apart from the low numbers used by real types.
    /// </summary>
    None = byte.MaxValue
}
