/*
 * Shows floating experience popups by reusing this object's child Text objects in turn. Each call
 * activates the next child, moves it to the given position, writes the points, and wraps back to
 * the first child.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DefendersOfShrine;
public class EXPManager : MonoBehaviour
{
    private static EXPManager m_instance;
    public static EXPManager instance
    {
        get
        {
            return m_instance;
        }
    }
  int index = 0;
    void Awake()
    {
        m_instance = this;
    }
    public void ExpFollow(Vector3 position, int expPoint)
    {
        transform.GetChild(index).gameObject.SetActive(true);
        transform.GetChild(index).position = position;
        transform.GetChild(index).GetComponent<Text>().text = " امتیاز".faConvert() + expPoint + "+";
        index++;
        if (index >= transform.childCount)
        {
            index = 0;
        }
    }
}
