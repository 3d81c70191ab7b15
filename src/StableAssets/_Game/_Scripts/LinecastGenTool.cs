/*
 * Subclass of FiringSystemGenTool that declares no fields or behaviour of its own.
 */
using UnityEngine;
public class LinecastGenTool : FiringSystemGenTool
{
    public LinecastGenTool()
    {
    }
}
