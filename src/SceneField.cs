using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[Serializable]
public class SceneField
{
    [SerializeField]
    private UnityEngine.Object m_SceneAsset;

    [SerializeField]
    private string m_SceneName = string.Empty;
    public string SceneName => m_SceneName;

    public SceneField(UnityEngine.Object sceneAsset, string sceneName)
    {
        m_SceneAsset = sceneAsset;
        m_SceneName = sceneName;
    }

    // makes it work with the existing Unity methods (LoadLevel/LoadScene)
    public static implicit operator string(SceneField sceneField)
    {
        return sceneField.SceneName;
    }
}
