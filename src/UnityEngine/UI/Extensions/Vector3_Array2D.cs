/*
 * Indexer that reads and writes element _idx of the struct's array.
 */
using System;

namespace UnityEngine.UI.Extensions
{
	[Serializable]
	public partial struct Vector3_Array2D
	{
		public Vector3 this[int _idx]
		{
			get { return array[_idx]; }
			set { array[_idx] = value; }
		}
	}
}
