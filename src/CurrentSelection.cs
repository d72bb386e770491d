/*
 * Instantiates the ControlFrame prefab from Resources under a parent, keeping its local layout,
 * and stores its CurrentSelection component in the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CurrentSelection : MonoBehaviour
{
    public static CurrentSelection Instance;
    void Start()
    {

    }

    public static GameObject Create(GameObject parent,string iconPath)
    {
        GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("ControlFrame"));
        obj.name = "CurrentSelection";
        obj.transform.SetParent(parent.transform, false);
        Instance = obj.GetComponent<CurrentSelection>();
        return obj;
    }


}
