/*
 * On Awake, points this canvas at the camera of the first object tagged TagName, one unit away.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasCameraSetter : MonoBehaviour
{
    public string TagName;

    void Awake()
    {
        var canvas = GetComponent<Canvas>(); 
        canvas.worldCamera = GameObject.FindGameObjectsWithTag(TagName)[0].GetComponent<Camera>(); 
        canvas.planeDistance = 1f;
    }
}
