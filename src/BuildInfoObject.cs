/*
 * A ScriptableObject asset, made from the editor's asset menu, that stores a version string, a
 * date string and a list of dated change entries, each holding a list of change texts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Build Info Object", menuName = "Scriptable Objects/New Build Info Object")]
public class BuildInfoObject : ScriptableObject
{
    [SerializeField] private string buildVersion;
    [SerializeField] private string buildDate;
    [SerializeField] private List<ChengelogDate> chengelog;

    [Serializable] public class ChengelogDate
    {
        public string versionDate;
        public List<string> changes;
    }

}
