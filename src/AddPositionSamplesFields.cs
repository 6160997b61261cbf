/*
 * Declares the old and new Vector2 position lists of AddPositionSamples.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class AddPositionSamples
{
	List<Vector2>		_positionListOld;
	List<Vector2>		_positionListNew;
}
