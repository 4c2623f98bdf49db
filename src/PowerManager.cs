/*
 * Three lists of light objects, one per floor, are switched off in Start. EnablePower then runs a
 * timed sequence that flickers the first floor on and off before switching on the second and third
 * floors, one second apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerManager : MonoBehaviour
{
    public List<GameObject> firstFloorLights;
    public List<GameObject> secondFloorLights;
    public List<GameObject> thirdFloorLights;

    private void Start()
    {
        for (int i = 0; i < firstFloorLights.Count; ++i)
        {
            firstFloorLights[i].SetActive(false);
        }

        for (int i = 0; i < secondFloorLights.Count; ++i)
        {
            secondFloorLights[i].SetActive(false);
        }

        for (int i = 0; i < thirdFloorLights.Count; ++i)
        {
            thirdFloorLights[i].SetActive(false);
        }
    }

    public void EnablePower()
    {
        // Nothing stops a running sequence, so each call starts another one alongside it.
        StartCoroutine(TurnLightsOn());
    }

    private IEnumerator TurnLightsOn()
    {
        // Timeline from EnablePower: first floor on at 1.0 s, off at 1.25 s, on at 1.4 s, off at
        // 1.9 s and on at 2.15 s; second floor on at 4.15 s and third floor on at 5.15 s.
        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < firstFloorLights.Count; ++i)
        {
            firstFloorLights[i].SetActive(true);
        }

        yield return new WaitForSeconds(0.25f);
        for (int i = 0; i < firstFloorLights.Count; ++i)
        {
            firstFloorLights[i].SetActive(false);
        }

        yield return new WaitForSeconds(0.15f);
        for (int i = 0; i < firstFloorLights.Count; ++i)
        {
            firstFloorLights[i].SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < firstFloorLights.Count; ++i)
        {
            firstFloorLights[i].SetActive(false);
        }

        yield return new WaitForSeconds(0.25f);
        for (int i = 0; i < firstFloorLights.Count; ++i)
        {
            firstFloorLights[i].SetActive(true);
        }

        // The first floor is already on at this point, so this step only adds a one-second pause
        // before the second floor.
        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < firstFloorLights.Count; ++i)
        {
            firstFloorLights[i].SetActive(true);
        }

        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < secondFloorLights.Count; ++i)
        {
            secondFloorLights[i].SetActive(true);
        }

        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < thirdFloorLights.Count; ++i)
        {
            thirdFloorLights[i].SetActive(true);
        }
    }
}
