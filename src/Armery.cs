/*
 * Adds no members of its own and uses only what MultiplayerBuilding provides.
 */
using UnityEngine;

public class Armery: MultiplayerBuilding
{
    
}
