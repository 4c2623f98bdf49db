/*
 * An AC.ActionList whose actionListType is set to RunInBackground at Start.
 */
using UnityEngine;

public class BackgroundActionList : AC.ActionList 
{
    void Start()
    {
        actionListType = AC.ActionListType.RunInBackground;
    }
}
