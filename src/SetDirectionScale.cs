/*
 * Each frame, sets the character's animator to the flipped direction whenever its sprite child's x
 * scale is negative.
 */
using UnityEngine;
using AC;

public class SetDirectionScale : MonoBehaviour
{

    private CharacterAnimator _charAnimator;
    private Char _char;

    private void Awake()
    {
        _char = GetComponent<Char>();
        _charAnimator = (CharacterAnimator)_char.GetAnimEngine();
    }

    // Update is called once per frame
    void Update()
    {
        _charAnimator.SetDirection(Mathf.Sign(_char.spriteChild.localScale.x) == -1f);
    }

}
