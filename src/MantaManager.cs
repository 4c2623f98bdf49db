/*
 * Collects the Manta children in Awake. When one manta reports takeoff through Fly, the manager
 * launches the others one at a time, 0.05 seconds apart. DoMantasFlyTogether is set in Start, and
 * AreMantasFlying stays true once set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AC;

public class MantaManager : MonoBehaviour
{
    private const float _FLY_INTERVAL = 0.05f;

    private Manta[] _mantas;
    private Manta _manta;

    public bool AreMantasFlying { get; private set; }
    public bool DoMantasFlyTogether { get; private set; }

    private void Awake()
    {
        _mantas = GetComponentsInChildren<Manta>();
    }

    private void Start()
    {
        DoMantasFlyTogether = true;
    }

    private void Update()
    {
    }

    public void Fly(Manta manta)
    {
        AreMantasFlying = true;
        _manta = manta;
        StartCoroutine(FlyCoroutine());
    }

    private IEnumerator FlyCoroutine()
    {
        for (int i = 0; i < _mantas.Length; ++i)
        {
            yield return new WaitForSeconds(_FLY_INTERVAL);
            // The manta that started the launch and any already airborne are skipped, but the
            // delay still passes for them; with 5 mantas the loop ends 0.25 seconds after Fly.
            if (_mantas[i] == _manta || _mantas[i].IsFlying)
            {
                continue;
            }

            _mantas[i].Fly();
        }
    }
}
