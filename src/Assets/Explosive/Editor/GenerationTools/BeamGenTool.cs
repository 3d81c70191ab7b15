/*
 * Declares an empty subclass of FiringSystemGenTool that adds no members.
 */
using UnityEngine;

public class BeamGenTool : FiringSystemGenTool
{
}
