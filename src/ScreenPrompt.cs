/*
 * Shows a two-page book on a Canvas and sets global variable 13 to 1 while it is open. Once no
 * ActionList is active, it starts a cutscene. NextPage moves forward two pages at a time. When no
 * pages remain, TurnOff hides the prompt, ends the cutscene and raises the static
 * EventClosedPrompt, which HeatManager uses to enable its sun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AC;

public class ScreenPrompt : MonoBehaviour
{
    /// <summary>
    /// The empty delegate lets the event be raised when it has no subscribers.
    /// </summary>
    public static event System.Action EventClosedPrompt = delegate { };

    private const int _READING_VAR_INDEX = 13;
    public List<string> pageTexts;

    public GameObject promptObject;
    public Text leftPage;
    public Text rightPage;

    private Canvas _canvas;
    private int _currentPage;
    private bool _isOn;

    private void Start()
    {
        _isOn = false;
        _canvas = GetComponent<Canvas>();

        KickStarter.runtimeVariables.globalVars[_READING_VAR_INDEX].SetValue(0, SetVarMethod.SetValue);
    }

    public void TurnOn()
    {
        if (_isOn)
        {
            return;
        }

        _isOn = true;
        _canvas.enabled = true;

        _currentPage = 0;

        if (leftPage!=null && rightPage!=null) {
            // Literal backslash-n sequences in the stored text become real line breaks.
            leftPage.text = pageTexts[_currentPage].Replace("\\n", "\n");
            // pageTexts needs an even count: with 4 pages, NextPage shows pages 2 and 3 and closes
            // the prompt on the next call, when _currentPage reaches 4.
            rightPage.text = pageTexts[_currentPage + 1].Replace("\\n", "\n");
        }

        promptObject.SetActive(true);

        KickStarter.runtimeVariables.globalVars[_READING_VAR_INDEX].SetValue(1, SetVarMethod.SetValue);

        StartCoroutine(WaitForNoActionLists());
    }

    private void TurnOff()
    {
        promptObject.SetActive(false);

        // A cutscene still waiting to start is cancelled.
        StopAllCoroutines();
        KickStarter.stateHandler.EndCutscene();
        EventClosedPrompt();
        _isOn = false;
    }

    public void NextPage()
    {
        _currentPage += 2;
        if (_currentPage >= pageTexts.Count)
        {
            TurnOff();
            return;
        }
        leftPage.text = pageTexts[_currentPage].Replace("\\n", "\n");
        rightPage.text = pageTexts[_currentPage + 1].Replace("\\n", "\n");

        // Page turns set the reading variable back to 0, while TurnOn sets it to 1.
        KickStarter.runtimeVariables.globalVars[_READING_VAR_INDEX].SetValue(0, SetVarMethod.SetValue);
    }

    private IEnumerator WaitForNoActionLists()
    {
        // Waiting one frame and then until no ActionList is active keeps the cutscene from
        // starting while any list, including one that called TurnOn, is still running.
        yield return null;

        while (KickStarter.actionListManager.IsActiveList)
        {
            yield return null;
        }

        KickStarter.stateHandler.StartCutscene();
    }
}
