/*
 * Enumerations for lobby, matchmaking, authentication, log level and connection state. The
 * byte-backed ones fix their numeric values, and LobbyType has no member for 1.
 */
using UnityEngine;

public enum LobbyType : byte {
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}

public enum MatchmakingMode : byte {
    FillRoom = 0,
    SerialMatching,
    RandomMatching
}

public enum CustomAuthenticationType : byte {
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    None = byte.MaxValue
}

public enum PhotonLogLevel {
    ErrorsOnly,
    Informational,
    Full
}

public enum ConnectionState {
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}
