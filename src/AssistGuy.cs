/*
 * Plain holder pairing an integer view ID with a float time value.
 */
using UnityEngine;

public class AssistGuy
{
    public int viewID;
    public float expTime;
    public AssistGuy(int _viewID, float _expTime)
    {
        viewID = _viewID;
        expTime = _expTime;
    }
}
