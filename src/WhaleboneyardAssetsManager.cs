/*
 * Subclass of AssetsManager that adds no members of its own.
 */
using UnityEngine;

public class WhaleboneyardAssetsManager : AssetsManager
{
}
