using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// World map progress lives in static fields, so it survives scene loads. Each level's area and its
/// water cost are set in the inspector.
/// </summary>
public class WorldMapManager : MonoBehaviour 
{
    private const float _PLAYERS_MOVE_TIME = 3.0f;

    [System.Serializable]
    public class LevelArea
    {
        public string levelName;
        public int cost;
    }

    public static int MaxLevel;
    public static bool MaxLevelComplete;
    public static int CurrentLevel;

    public LevelArea[] levelAreas;
    public GameObject lowWaterWarning;
    public GameObject charactersContainer;

    public LevelArea GetLevelArea(string levelName)
    {
        for (int i = 0; i < levelAreas.Length; ++i)
        {
            if (levelAreas[i].levelName == levelName)
                return levelAreas[i];
        }

        return null;
    }

    public int GetLevelCost(string levelName)
    {
        LevelArea area = GetLevelArea(levelName);
        return (area != null) ? area.cost : 0;
    }

    public void ShowLowWaterWarning()
    {
        lowWaterWarning.SetActive(true);
    }

    /// <summary>
    /// Moves the map's characters to the icon of CurrentLevel during the icon's 3 s delay.
    /// </summary>
    public void AnimatePlayersArea()
    {
        foreach (MapIcon icon in FindObjectsOfType<MapIcon>())
        {
            if (icon.level != CurrentLevel)
                continue;

            foreach (WorldMapCharacterAnimator character in FindObjectsOfType<WorldMapCharacterAnimator>())
            {
                iTween.MoveTo(character.gameObject, iTween.Hash(
                                         "position",    icon.transform.position,
                                         "time",        _PLAYERS_MOVE_TIME,
                                         "easetype",    iTween.EaseType.linear));
            }
        }
    }

    public void ShowCharactersContainer()
    {
        charactersContainer.SetActive(true);
    }

    public void ChangeScene(string levelName)
    {
        FindObjectOfType<LevelDataManager>().SetLevelData(levelName);
        SceneManager.LoadScene(levelName);
    }
}
