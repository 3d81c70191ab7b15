/*
 * Holds the per-mode data of one part mark; Part reads its Yin and Yan traits from it.
 */
using UnityEngine;

public class PartMarkInfo : MonoBehaviour
{
    //----------------
    /* Serialized variables */
    //----------------
    public PartModeInfo YinMode;
    public PartModeInfo YanMode;
}
