/*
 * A MonoBehaviour with empty Start and Update hooks, so attaching it adds no behaviour.
 */
using UnityEngine;

public class PartSlotLink : MonoBehaviour
{
    void Start ()
    {
    }

    void Update ()
    {
    }
}
