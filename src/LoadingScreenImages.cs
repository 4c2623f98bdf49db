/*
 * Coordinates the loading screen: FadeIn shows a random image with loading text, LoadingDone sets
 * IsLoadingDone and swaps that text for a key prompt, and FadeOut fades the image, raises a black
 * panel and hides the prompt.
 */
using UnityEngine;

/// <summary>
/// Stop video of the GameDesignDocument for this class.
/// </summary>
public class LoadingScreenImages : MonoBehaviour 
{
    public ShockingImages shockingImagesObj;
    public GameObject loadingText;
    public GameObject pressKeyText;
    public GameObject blackPanel;

    public bool IsLoadingDone {get; private set;}

	// Use this for initialization
	void Start () 
    {
	
	}

    public void FadeIn()
    {
        shockingImagesObj.FadeIn();
        loadingText.SetActive(true);
    }

    public void FadeOut()
    {
        shockingImagesObj.FadeOut();
        blackPanel.SetActive(true);
        pressKeyText.SetActive(false);
    }

    public void LoadingDone()
    {
        IsLoadingDone = true;
        loadingText.SetActive(false);
        pressKeyText.SetActive(true);
    }
}
