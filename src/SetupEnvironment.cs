/*
 * Shows one environment object at a time by parenting it under this object at local origin and
 * activating it, while the previously shown one is deactivated, unparented and moved to world
 * origin. The listed objects are moved rather than instantiated, and oldPrefab is the only state
 * linking successive calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetupEnvironment : Singleton<SetupEnvironment>
{
    public List<GameObject> environmentPrefab;
    private GameObject oldPrefab;

    [ContextMenu("SetEnvironment")]
    public void SetEnvironment()
    {
        if (environmentPrefab[0] == null)
        {
            Debug.Log($"{environmentPrefab[0]} is not exist");
            return;
        }

        if (oldPrefab != null)
        {
            oldPrefab.SetActive(false);
            oldPrefab.transform.parent = null;
            oldPrefab.transform.position = Vector3.zero;
        }

        environmentPrefab[0].transform.parent = transform;
        environmentPrefab[0].transform.localPosition = Vector3.zero;
        environmentPrefab[0].SetActive(true);
        oldPrefab = environmentPrefab[0];
    }

    /// <summary>
    /// Same steps as the parameterless overload but for any index; calling it twice with the same
    /// id deactivates and then reactivates that one object, because it is also oldPrefab.
    /// </summary>
    public void SetEnvironment(int environmentId)
    {
        if (environmentPrefab[environmentId] == null)
        {
            Debug.Log($"{environmentPrefab[environmentId]} is not exist");
            return;
        }

        if (oldPrefab != null)
        {
            oldPrefab.SetActive(false);
            oldPrefab.transform.parent = null;
            oldPrefab.transform.position = Vector3.zero;
        }

        environmentPrefab[environmentId].transform.parent = transform;
        environmentPrefab[environmentId].transform.localPosition = Vector3.zero;
        environmentPrefab[environmentId].SetActive(true);
        oldPrefab = environmentPrefab[environmentId];
    }
}
