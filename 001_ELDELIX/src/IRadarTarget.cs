/*
 * Lets RadarSystem track an object through the Transform it returns; WWWarPlane returns its own.
 */
using UnityEngine;

public interface IRadarTarget {
	Transform TargetTransform { get; }
}
