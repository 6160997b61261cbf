/*
 * Declares old and new position and scale lists for AddWorldSpaceCameraSamples.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class AddWorldSpaceCameraSamples
{
	List<Vector3>		_positionListOld;
	List<Vector3>		_positionListNew;
	List<Vector3>		_scaleOld;
	List<Vector3>		_scaleNew;
}
