/*
 * Serializable pairing of a destination dimension with an axis, both set by the constructor.
 */
using UnityEngine;


[System.Serializable]
public class TrackOption
{
    public DestinationDimension DestinationDimension;
    public Axis Axis;

    public TrackOption(DestinationDimension destinationDimension, Axis axis)
    {
        DestinationDimension = destinationDimension;
        Axis = axis;
    }
}
