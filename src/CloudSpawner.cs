/*
 * Keeps a fixed pool of cloud objects and replays them one at a time on a timer, each with a
 * random mesh, a random horizontal offset and a random animation speed. Awake builds the pool and
 * boosts the start: the speed range is multiplied by 100 and the spawn interval divided by 100.
 * Update undoes this once after 0.65 seconds and then calls SpawnCloud whenever the interval has
 * passed. SpawnCloud reuses pool slots in round-robin order through _currentFreeObject.
 */
using UnityEngine;

public class CloudSpawner : MonoBehaviour
{
    private const string _ANIM_NAME = "Cloud_Generic";
    private const string _ANIM_NAME_ALT = "Cloud_Generic_alt";
    private const float _START_SPEED_MULTIPLIER = 100.0f;
    private const float _START_TIME = 0.65f;

    public GameObject prefab;
    public Mesh[] usableMeshes;
    public int poolSize;
    public float spawnInterval;
    public float minSpeed;
    public float maxSpeed;
    public float randomXOffset;
    public int orderInLayer;

    private Animation[] _pooledObjectAnimations;
    private MeshFilter[] _pooledObjectMeshes;
    private float _currentTime;
    private int _currentFreeObject;
    private bool _onStartSkip;
    private float _initTime;

    private void Awake()
    {
        _pooledObjectAnimations = new Animation[poolSize];
        _pooledObjectMeshes = new MeshFilter[poolSize];

        for (int i = 0; i < poolSize; ++i)
        {
            GameObject temp = Instantiate(prefab, transform);
            _pooledObjectAnimations[i] = temp.GetComponent<Animation>();
            _pooledObjectMeshes[i] = temp.GetComponentInChildren<MeshFilter>();
        }

        _currentTime = _initTime = Time.time;
        _currentFreeObject = 0;

        _onStartSkip = true;
        // Example: with minSpeed 0.5 and spawnInterval 2, the first 0.65 seconds use speed 50 and
        // a spawn every 0.02 seconds. Update later applies the exact inverse of these three steps.
        minSpeed *= _START_SPEED_MULTIPLIER;
        maxSpeed *= _START_SPEED_MULTIPLIER;
        spawnInterval /= _START_SPEED_MULTIPLIER;
    }

    private void Update()
    {
        if (_onStartSkip && Time.time - _initTime >= _START_TIME)
        {
            minSpeed /= _START_SPEED_MULTIPLIER;
            maxSpeed /= _START_SPEED_MULTIPLIER;
            spawnInterval *= _START_SPEED_MULTIPLIER;

            for (int i = 0; i < _pooledObjectAnimations.Length; ++i)
            {
                Animation anim = _pooledObjectAnimations[i];
                // A prefab carries one of two clip names, and indexing Animation by a missing name
                // gives null, so the alternate name is used then.
                string animName = anim[_ANIM_NAME] != null ? _ANIM_NAME : _ANIM_NAME_ALT;
                // Clouds already playing got a speed from the boosted range, so dividing their
                // current speed by the same factor slows them to the normal range.
                anim[animName].speed /= _START_SPEED_MULTIPLIER;
            }

            _onStartSkip = false;
        }

        // At most one cloud spawns per frame, so an interval shorter than a frame still gives only
        // one cloud each frame.
        if (Time.time - _currentTime >= spawnInterval)
        {
            SpawnCloud();
        }
    }

    private void SpawnCloud()
    {
        // The slot is reused even if its cloud is still animating, and Play restarts it, so
        // poolSize bounds how many clouds show at once.
        _pooledObjectMeshes[_currentFreeObject].sharedMesh = usableMeshes[Random.Range(0, usableMeshes.Length)];
        _pooledObjectMeshes[_currentFreeObject].transform.localPosition = transform.localPosition +
            Vector3.right * Random.Range(-randomXOffset, randomXOffset);

        // An orderInLayer of zero leaves the renderer's own sorting order untouched.
        if (orderInLayer != 0)
        {
            _pooledObjectMeshes[_currentFreeObject].gameObject.GetComponent<MeshRenderer>().sortingOrder = orderInLayer;
        }

        Animation anim = _pooledObjectAnimations[_currentFreeObject];
        string animName = anim[_ANIM_NAME] != null ? _ANIM_NAME : _ANIM_NAME_ALT;
        anim[animName].speed = Random.Range(minSpeed, maxSpeed);
        anim[animName].normalizedTime = 0;
        anim.Play();

        ++_currentFreeObject;
        _currentTime = Time.time;

        if (_currentFreeObject == poolSize)
        {
            _currentFreeObject = 0;
        }
    }
}
