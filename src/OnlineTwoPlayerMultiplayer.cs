/*
 * Defines a level type that inherits every behaviour of TwoPlayerEndlessLevel unchanged.
 */
using UnityEngine;

public class OnlineTwoPlayerMultiplayer : TwoPlayerEndlessLevel
{
}
