/*
 * While the Char component reports isTalking, switches the face SpriteMeshInstance through the
 * frames listed in talkIndexes every 0.25 s, wrapping back to the first entry. When talking stops,
 * it restores frame 0 a single time.
 */
using UnityEngine;
using Anima2D;
using AC;

public class CharacterTalkManager : MonoBehaviour
{
    public Anima2D.SpriteMeshAnimation faceMeshAnimation;
    public int[] talkIndexes;

    float _TALK_SPRITE_CHANGE_TIME = 0.25f;
    Char _char;
    int _currentIndex;
    float _currentTime;
    SpriteMeshInstance _spriteMeshInstance;
    bool _wasTalking;

    void Awake()
    {
        _char = GetComponent<Char>();
        _currentIndex = 0;
        _currentTime = Time.time;
        _spriteMeshInstance = faceMeshAnimation.GetComponent<SpriteMeshInstance>();
        _wasTalking = false;
    }

    void Update()
    {
        if (_char.isTalking == true && Time.time - _currentTime >= _TALK_SPRITE_CHANGE_TIME)
        {
            // The post-increment shows the current entry and then advances; talkIndexes {2, 3}
            // shows frames 2, 3, 2, 3 and so on.
            _spriteMeshInstance.spriteMesh = faceMeshAnimation.frames[talkIndexes[_currentIndex++]];

            if (_currentIndex >= talkIndexes.Length)
            {
                _currentIndex = 0;
            }

            _currentTime = Time.time;
            _wasTalking = true;
        }
        else
        {
            // _wasTalking limits the reset to frame 0 to one Update instead of every Update.
            if (_char.isTalking == false && _wasTalking == true)
            {
                _spriteMeshInstance.spriteMesh = faceMeshAnimation.frames[0];
                _wasTalking = false;
            }
        }
    }
}
