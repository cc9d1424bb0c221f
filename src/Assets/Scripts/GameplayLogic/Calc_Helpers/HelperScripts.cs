/*
 * Declares shared enumerations for area shapes, damage levels, difficulties, item kinds, particle
 * effects, player statuses, player titles, projectile kinds and tile kinds; no member sets an
 * explicit value, so each member's underlying int is its position counting from zero.
 */
using System;
using UnityEngine;

public enum AreaTypes
{
    Single,
    Cross,
    CrossRandom,
    SquareDonut,
    Row,
    All,
    First,
    Furnance,
    SquareFilled,
    SquareFull,
    CrossOnSteroids,
    ThreeRows,
    NONE,
}

public enum Damage
{
    /// <summary>
    /// Members take 0 through 3 in declaration order, so integer comparisons rank None below Low,
    /// Low below Medium and Medium below High.
    /// </summary>
    None,
    Low,
    Medium,
    High
}

public enum GameDifficulties
{
    easy,
    medium,
    hard,
    custom
}

public enum ItemType
{
    Basic,
    Semi,
    Final,
    Torch
}

public enum ParticleType
{
    none,
    cannonShoot,
    cannonballHit,
    smokeBomb,
    forgeCraft,
    benchCraft,
    playerParticles,
    energizedEffect,
    cannonCooldown,
    tutorialParticles,
    drunkenParticles,
    slimeParticles,
    charmedParticles,
    explosion,
    lightningStrike,
    boostParticles,
    craftingParticles,
    heartParticles,
    barrelExplodeParticles,
    stunParticles,
    alchemyPatricles,
    waterExtinguishPaticles,
    mermaid,
    forgeOverheat,
    ghostParticles,
    slimePlayerParticles,
    buffEffect
}

public enum PlayerStatus
{
    Charmed,
    Stunned,
    Knockout,
    Slowed,
    Energized,
    Drunk,
    Dead
}

public enum PlayerTitle
{
    Canoneer,
    Carpenter,
    Alchemist,
    Blacksmith,
    Runner,
    MostStunned,
    LaziestPirate,
    Default,
    /// <summary>
    /// COUNT takes the value 8, the number of members declared before it.
    /// </summary>
    COUNT
};


public enum ProjectileType
{
    Taunt,
    Explosive,
    Incendiary,
    Slime,
    Ghost,
    DrunkenBarrel,
    /// <summary>
    /// COUNT takes the value 6, the number of projectile kinds declared above it.
    /// </summary>
    COUNT
}

public enum Tiles
{
    Normal,
    Armored,
    Broken,
    Grill,
    Untargetable,
    Fire,
    Slime,
    Dynamite,
    Turret,
    Barrel,
    BarrelBroken,
    Drunken,
    Cannon,
    Default,
    Empty
}
