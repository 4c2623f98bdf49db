/*
 * Plays a credits roll: on creation it makes the background and every Text and Image under the
 * scrolling container transparent, then eases them back to their stored colors while the container
 * scrolls upward. Past a fixed height, or when FadeOut is called, they ease back to transparent,
 * and the object destroys itself once the background is almost invisible. Meanwhile a global AC
 * variable is held at 1, a cutscene runs and the InvIcon menu is off; FadeOut undoes all three.
 */
using UnityEngine;
using UnityEngine.UI;
using AC;

public class Credits : MonoBehaviour {
  /// <summary>
  /// Anchored y at which scrolling stops and the fade-out begins.
  /// </summary>
  private const float _MAX_TEXT_Y = 1600f;

  private const int _READING_VAR_INDEX = 13;

  public Image background;
  public RectTransform textTransform;
  public float scrollSpeed;
  public float fadeSpeed;

  private Text[] _childTexts;
  /// <summary>
  /// Collected with GetComponentsInChildren, so it also includes an Image on textTransform itself,
  /// not only on its children.
  /// </summary>
  private Image[] _childLogos;
  // ORIGCOLORS
  private Color _bgOrigColor;
  private Color[] _textOrigColors;
  // FADEINCOLORS
  private Color _bgInitColor;
  private Color[] _textInitColors;
  private Color[] _logoOrigColors;
  private Color[] _logoInitColors;
  private bool _isFadingOut;
  /// <summary>
  /// Start time of the running fade; FadeOut resets it so the interpolation factor restarts at
  /// zero.
  /// </summary>
  private float _currentTime;

  void Awake() {
    _childTexts = textTransform.GetComponentsInChildren<Text>();
    _childLogos = textTransform.GetComponentsInChildren<Image>();
    _bgOrigColor = background.color;
    _bgInitColor = _bgOrigColor;
    _bgInitColor.a = 0;
    background.color = _bgInitColor;
    _textOrigColors = new Color[_childTexts.Length];
    _textInitColors = new Color[_childTexts.Length];
    _logoOrigColors = new Color[_childLogos.Length];
    _logoInitColors = new Color[_childLogos.Length];
    for (int i = 0; i < _childTexts.Length; ++i) {
      _textOrigColors[i] = _childTexts[i].color;
      _textInitColors[i] = _childTexts[i].color;
      _textInitColors[i].a = 0;
      _childTexts[i].color = _textInitColors[i];
    }
    for (int i = 0; i < _childLogos.Length; ++i) {
      _logoOrigColors[i] = _childLogos[i].color;
      _logoInitColors[i] = _childLogos[i].color;
      _logoInitColors[i].a = 0;
      _childLogos[i].color = _logoInitColors[i];
    }
    _currentTime = Time.time;

    KickStarter.runtimeVariables.globalVars[_READING_VAR_INDEX].SetValue(1,
                                                                         SetVarMethod.SetValue);
    KickStarter.stateHandler.StartCutscene();
    PlayerMenus.GetMenuWithName("InvIcon").TurnOff(false);
  }

  void Update() {
    if (!_isFadingOut) {
      // The start color is the current one and t grows with elapsed time, so each frame closes a
      // growing share of the remaining gap. Color.Lerp clamps t, so after fadeSpeed seconds the
      // target is reached exactly. Example: with fadeSpeed 2 and 0.5 s elapsed, t is 0.25 and a
      // quarter of the gap closes this frame.
      background.color = Color.Lerp(background.color, _bgOrigColor,
                                    (Time.time - _currentTime) / fadeSpeed);
      for (int i = 0; i < _childTexts.Length; ++i) {
        _childTexts[i].color = Color.Lerp(_childTexts[i].color, _textOrigColors[i],
                                                (Time.time - _currentTime) / fadeSpeed);
      }
      for (int i = 0; i < _childLogos.Length; ++i) {
        _childLogos[i].color = Color.Lerp(_childLogos[i].color, _logoOrigColors[i],
                                                (Time.time - _currentTime) / fadeSpeed);
      }
    } else {
      background.color = Color.Lerp(background.color, _bgInitColor,
                                    (Time.time - _currentTime) / fadeSpeed);
      for (int i = 0; i < _childTexts.Length; ++i) {
        _childTexts[i].color = Color.Lerp(_childTexts[i].color, _textInitColors[i],
                                                (Time.time - _currentTime) / fadeSpeed);
      }
      for (int i = 0; i < _childLogos.Length; ++i) {
        _childLogos[i].color = Color.Lerp(_childLogos[i].color, _logoInitColors[i],
                                                (Time.time - _currentTime) / fadeSpeed);
      }
      if (background.color.a <= 0.01f) {
        Destroy(gameObject);
      }
    }

    // move Text
    if (textTransform.anchoredPosition.y < _MAX_TEXT_Y) {
      textTransform.anchoredPosition += Vector2.up * scrollSpeed * Time.deltaTime;
    } else {
      // Reached every frame once the limit is passed; the guard in FadeOut makes the repeated
      // calls do nothing.
      FadeOut();
    }

  }

  public void FadeOut() {
    if (_isFadingOut) {
      return;
    }
    _currentTime = Time.time;
    _isFadingOut = true;

    KickStarter.runtimeVariables.globalVars[_READING_VAR_INDEX].SetValue(0,
                                                                         SetVarMethod.SetValue);
    KickStarter.stateHandler.EndCutscene();
    PlayerMenus.GetMenuWithName("InvIcon").TurnOn(false);
  }
}
