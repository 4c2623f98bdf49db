/*
 * Makes the player walk straight to the cursor by default and lets a double click switch to
 * running, which ends once the mouse state is back to normal and no pathfinding is in progress.
 * Selecting an inventory item stops movement by setting the movement method to None, and
 * deselecting or combining restores straight-to-cursor movement. DisableRunning and EnableRunning
 * gate only the switch to running.
 */
using UnityEngine;
using AC;

public class SwitchMovementBehaviour : MonoBehaviour {
  private const float _DOUBLE_CLICKDELAY = 1f;

  private bool _isRunning;
  private bool _isRunningAvailable;


  void Awake() {
    _isRunningAvailable = true;
    KickStarter.playerInput.runLock = PlayerMoveLock.AlwaysWalk;
    KickStarter.settingsManager.movementMethod = MovementMethod.StraightToCursor;
    KickStarter.playerInput.doubleClickDelay = _DOUBLE_CLICKDELAY;
  }

  protected void OnEnable() {
    EventManager.OnInventorySelect += StopMovement;
    EventManager.OnInventoryDeselect += ResumeMovement;
    EventManager.OnInventoryCombine += ResumeMovement;
  }

  protected void OnDisable() {
    EventManager.OnInventorySelect -= StopMovement;
    EventManager.OnInventoryDeselect -= ResumeMovement;
    EventManager.OnInventoryCombine -= ResumeMovement;
  }

  void Update() {
    // enable running
    if (_isRunningAvailable && !_isRunning
        && KickStarter.playerInput.GetMouseState() == MouseState.DoubleClick
        && !KickStarter.actionListManager.IsActiveList) {
      KickStarter.playerInput.runLock = PlayerMoveLock.AlwaysRun;
      KickStarter.player.isRunning = true;
      _isRunning = true;
    }
    else if (_isRunning
             && KickStarter.playerInput.GetMouseState() == MouseState.Normal
             && !KickStarter.player.IsPathfinding()) {
      KickStarter.playerInput.runLock = PlayerMoveLock.AlwaysWalk;
      KickStarter.player.isRunning = false;
      _isRunning = false;
    }
  }

  private void StopMovement(InvItem item) {
    if (item != null) {
      KickStarter.playerInteraction.StopMovingToHotspot();
      KickStarter.settingsManager.movementMethod = MovementMethod.None;
    }
  }

  private void ResumeMovement(InvItem item) {
    if (item != null) {
      KickStarter.settingsManager.movementMethod = MovementMethod.StraightToCursor;
    }
  }
  /// <summary>
  /// Combine events pass two items and always restore movement.
  /// </summary>
  private void ResumeMovement(InvItem item1, InvItem item2) {
    KickStarter.settingsManager.movementMethod = MovementMethod.StraightToCursor;
  }

  // Public interface
  public void DisableRunning() {
    // A run already in progress is not stopped; it still ends through the normal-mouse branch in
    // Update.
    _isRunningAvailable = false;
  }

  public void EnableRunning() {
    _isRunningAvailable = true;
  }
}
