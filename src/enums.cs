/*
 * Enumerations for ownership, transform and rigidbody sync options and for joining rooms; JoinType
 * is internal, so only this assembly can use it.
 */
using UnityEngine;

public enum OwnershipOption {
    Fixed,
	Takeover,
    Request
}

public enum OnSerializeTransform {
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

public enum OnSerializeRigidBody {
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}

public enum JoinMode : byte {
    Default,
    CreateIfNotExists,
    JoinOrRejoin,
    RejoinOnly
}

internal enum JoinType {
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}
