/// <summary>
/// Type d'axes possible pour une rotation
/// </summary>
public enum ERotateAxis
{
    /// <summary>
    /// Axis a rotation may be applied around.
    /// </summary>
    X,
    Y,
    Z
}

/// <summary>
/// Modes de mouvements possibles pour un joueur
/// </summary>
public enum EMovementMode
{
    /// <summary>
    /// Player movement modes; BRAINWASHED and STUNNED are states imposed on the player.
    /// </summary>
    IDLE,
    WALKING,
    RUNNING,
    CROUCHING,
    BRAINWASHED,
    STUNNED
}
