/*
 * Keeps this object across scene loads and copies its three inspector Player references into
 * static fields in Start, so they read null before then.
 */
using UnityEngine;
using AC;

public class PlayersManager : MonoBehaviour
{
    public Player lana;
    public Player disguise;
    public Player board;

    public static Player Lana;
    public static Player Disguise;
    public static Player Board;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Lana = lana;
        Disguise = disguise;
        Board = board;
    }
}
