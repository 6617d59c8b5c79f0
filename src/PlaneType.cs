/*
 * Enumerates biplane variants; members take implicit integer values counting from zero in
 * declaration order.
 */
using UnityEngine;


/// <summary>
/// Biplane types enumeration.
/// </summary>
public enum PlaneType
{
    /// <summary>
    /// CamelGreen is 0 and CamelGris is 21, so inserting or reordering members shifts every later
    /// value.
    /// </summary>
    CamelGreen,
    NieuportBaracca,
    Se5aBlue,
    SpadBrown,
    JosefJacobs,

    FokkerE3Normal,
    FokkerE3Gris,
    FriedrishafenFF33e,
    HansaBrandenburg,
    MacchiM5,

    DH2NoSignals,
    DH2Normal,
    Shchetinin,
    Gotha1,
    Se5aGreen,

    SpadNeutro,
    Zeppelin,
    GothaG5,
    NieuportGris,
    NieuportBombas,

    CamelTriplano,
    CamelGris
}
