/// <summary>
/// Names of the sounds the game plays. Each name must match an Audiokey in the audio table, which
/// gives the clip path, type (Music or Sound), volume and loop.
/// </summary>
public enum AudioClipKey
{
    None,
    ArcaneImpact,
    ArcaneProjectile,
    BossStage,
    Charge,
    Click,
    CollectCube,
    CollectCubeBoss,
    EarthImpact,
    EarthProjectile,
    Fall,
    FireImpact,
    FireProjectile,
    FrostImpact,
    FrostProjectile,
    Heal,
    LevelUp,
    LifeImpact,
    LifeProjectile,
    Lobby,
    Lose,
    NormalStage,
    Open,
    RotateCube,
    Spawn,
    ThrowImpact,
    ThrowProjectile,
    Victory,
    WaterImpact,
    WaterProjectile
}
