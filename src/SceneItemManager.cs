/*
 * Holds the five pickup prefabs used as drops, reachable through a static instance that Awake
 * sets.
 */
using UnityEngine;

public class SceneItemManager : MonoBehaviour
{
    public GameObject magazine;
    public GameObject health;
    public GameObject fullmagazine;
    public GameObject armor;
    public GameObject magnet;

    private static SceneItemManager m_instance;
    public static SceneItemManager instance
    {
        get
        {
            return m_instance;
        }
    }
    private void Awake()
    {
        m_instance = this;
    }
}
