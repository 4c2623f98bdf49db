/*
 * Extends AnimEngine to play legacy Animation clips whose names are built from the character's
 * name, an action and a direction suffix, for example "Player_Walk L". Its flags are read and
 * written through character.GetAnimEngine() cast to this class. A custom clip sets a flag that
 * makes idle, talk, jump and turn requests return early until StopCustom clears it. StopCustom is
 * called directly, from walk and run, or from the ReturnToIdle coroutine, which waits for the
 * clip's length.
 */
using UnityEngine;
using System.Collections;
using AC;

public class CharacterAnimator : AnimEngine
{
    /// <summary>
    /// True while a PlayCustom or PlayVictory clip owns the character.
    /// </summary>
    bool _playingCustom = false;
    /// <summary>
    /// Selects the " L" or " R" clip suffix; it is set by turns and by SetDirection.
    /// </summary>
    bool _facingLeft = false;

    public CharacterAnimator()
    {

    }

    public void PlayCustom(string animName, bool forceLeft = false, bool returnToIdle = false)
    {
        // A second custom request made while the flag is set is ignored, even for a different
        // clip.
        if (((CharacterAnimator)character.GetAnimEngine())._playingCustom)
            return;

        ((CharacterAnimator)character.GetAnimEngine())._playingCustom = true;
        // forceLeft picks " L" even when the character faces right; for example, "Fish" on a
        // left-facing character named Player gives "Player_Fish L".
        string animNameToUse = character.name + "_" + animName + ((_facingLeft == true || forceLeft == true) ? " L" : " R");

        // If no left clip exists, the right-facing clip is used instead.
        if (character.GetAnimation() [animNameToUse] == null)
        {
            animNameToUse = character.name + "_" + animName + " R";
        }

        // A clip already playing keeps its pending ReturnToIdle.
        if (character.GetAnimation().IsPlaying(animNameToUse))
            return;
        
        // Stopping coroutines cancels any pending ReturnToIdle from an earlier clip, so it cannot
        // cut this clip short.
        character.StopAllCoroutines();
        character.GetAnimation().Play(animNameToUse);

        if (returnToIdle == true)
        {
            // The wait equals the clip length in seconds, so a 1.5 s clip returns to idle 1.5 s
            // after it starts.
            character.StartCoroutine(ReturnToIdle(character.GetAnimation() [animNameToUse].length));
        }
    }

    public void StopCustom()
    {
        ((CharacterAnimator)character.GetAnimEngine())._playingCustom = false;
    }

    public override void PlayIdle()
    {
        if (((CharacterAnimator)character.GetAnimEngine())._playingCustom)
            return;

        StopCustom();
        character.StopAllCoroutines();

        string animNameToUse = character.name + "_Idle" + ((((CharacterAnimator)character.GetAnimEngine())._facingLeft == true) ? " L" : " R");

        if (character.GetAnimation() [animNameToUse] == null)
        {
            animNameToUse = character.name + "_Idle R";
        }

        if (character.GetAnimation().IsPlaying(animNameToUse))
            return;
        
        character.GetAnimation().Play(animNameToUse);
    }

    public override void PlayWalk()
    {
        // Walking clears the custom flag first, so a walk always replaces a custom clip.
        StopCustom();
        character.StopAllCoroutines();

        string animNameToUse = character.name + "_Walk" + ((((CharacterAnimator)character.GetAnimEngine())._facingLeft == true) ? " L" : " R");

        if (character.GetAnimation() [animNameToUse] == null)
        {
            animNameToUse = character.name + "_Walk R";
        }

        if (character.GetAnimation().IsPlaying(animNameToUse))
            return;
        
        character.GetAnimation().Play(animNameToUse);
    }

    public override void PlayRun()
    {
        StopCustom();
        character.StopAllCoroutines();

        string animNameToUse = character.name + "_Run" + ((((CharacterAnimator)character.GetAnimEngine())._facingLeft == true) ? " L" : " R");

        if (character.GetAnimation() [animNameToUse] == null)
        {
            animNameToUse = character.name + "_Run R";
        }

        // If neither run clip exists, nothing is played and the current clip continues.
        if (character.GetAnimation().IsPlaying(animNameToUse) || character.GetAnimation() [animNameToUse] == null)
            return;

        character.GetAnimation().Play(animNameToUse);
    }

    public override void PlayTalk()
    {
        // Talking first restarts the idle clip and then hands control to the base engine.
        if (_playingCustom == true)
            return;

        character.StopAllCoroutines();
        PlayIdle();

        base.PlayTalk();
    }

    public override void PlayJump()
    {
        if (((CharacterAnimator)character.GetAnimEngine())._playingCustom)
            return;

        StopCustom();
        character.StopAllCoroutines();

        base.PlayJump();
    }

    /// <summary>
    /// The facing is stored before the custom check, so a turn made during a custom clip still sets
    /// the suffix used by the next clip.
    /// </summary>
    public override void PlayTurnLeft()
    {
        ((CharacterAnimator)character.GetAnimEngine())._facingLeft = true;

        if (((CharacterAnimator)character.GetAnimEngine())._playingCustom)
            return;

        StopCustom();
        character.StopAllCoroutines();
        PlayIdle();

        base.PlayTurnLeft();
    }

    public override void PlayTurnRight()
    {
        ((CharacterAnimator)character.GetAnimEngine())._facingLeft = false;

        if (((CharacterAnimator)character.GetAnimEngine())._playingCustom)
            return;
        
        StopCustom();
        character.StopAllCoroutines();
        PlayIdle();

        base.PlayTurnRight();
    }

    /// <summary>
    /// Victory sets the flag without checking it, so it replaces a running custom clip; only a
    /// right-facing victory clip is used.
    /// </summary>
    public void PlayVictory()
    {
        ((CharacterAnimator)character.GetAnimEngine())._playingCustom = true;

        string animNameToUse = character.name + "_Victory R";

        // A victory already playing keeps its pending ReturnToIdle.
        if (character.GetAnimation().IsPlaying(animNameToUse))
            return;

        character.StopAllCoroutines();
        character.GetAnimation().Play(animNameToUse);
        character.StartCoroutine(ReturnToIdle(character.GetAnimation() [animNameToUse].length));
    }

    IEnumerator ReturnToIdle(float prevAnimTime)
    {
        yield return new WaitForSeconds(prevAnimTime);

        // The flag must be cleared before PlayIdle, because PlayIdle returns early while it is
        // set.
        StopCustom();
        PlayIdle();
    }

    /// <summary>
    /// Only stores the facing; the next play call uses it.
    /// </summary>
    public void SetDirection(bool isLeft)
    {
        ((CharacterAnimator)character.GetAnimEngine())._facingLeft = isLeft;
    }
}
