/*
 * Samples a sequence's cached data at a given time. GetTransformAtTime builds position, rotation
 * and scale from the tracks aimed at each dimension and their X, Y or Z axes, and takes field of
 * view from FieldOfView tracks. GetSequenceAtTime instead reads whole transforms from the sequence
 * cache. Both paths find the bracketing samples with FindClosestTimeIndex, clamp outside the
 * cached range and interpolate linearly inside it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Interpolate : MonoBehaviour
{

    public Interpolate()
    {
    }

    /// <summary>
    /// Reversed items map index i to Count − 1 − i, so with 10 cached samples index 2 reads entry
    /// 7.
    /// </summary>
    public static float GetSampleValueByIndex(ItemModel itemModel, int index)
    {
        if (itemModel.IsReversed)
        {
            index = itemModel.Cache.Count - 1 - index;
        }

        return itemModel.Cache[index].Value;
    }

    public static TransformObject GetTransformAtTime(SequenceModel sequenceModel, float time)
    {
        Vector3 position = GetPositionAtTime(sequenceModel, time);
        Vector3 rotation = GetRotationAtTime(sequenceModel, time);
        Vector3 scale = GetScaleAtTime(sequenceModel, time);
        float fov = GetFieldOfViewAtTime(sequenceModel, time);
        return new TransformObject(position, rotation, scale, fov);
    }

    public static Vector3 GetPositionAtTime(SequenceModel sequenceModel, float time)
    {
        return GetDimensionAtTime(sequenceModel, DestinationDimension.Position, time);
    }

    public static Vector3 GetRotationAtTime(SequenceModel sequenceModel, float time)
    {
        return GetDimensionAtTime(sequenceModel, DestinationDimension.Rotation, time);
    }

    public static Vector3 GetScaleAtTime(SequenceModel sequenceModel, float time)
    {
        return GetDimensionAtTime(sequenceModel, DestinationDimension.Scale, time);
    }

    /// <summary>
    /// When several FieldOfView tracks exist the last one in TrackModelList wins; with none the
    /// result is 0.
    /// </summary>
    public static float GetFieldOfViewAtTime(SequenceModel sequenceModel, float time)
    {
        float fov = 0;

        foreach (TrackModel trackModel in sequenceModel.TrackModelList)
        {
            if (trackModel.DestinationDimension == DestinationDimension.FieldOfView)
            {
                fov = GetTrackAtTime(trackModel, time);
            }
        }

        return fov;
    }

    /// <summary>
    /// Axes with no matching track stay 0. A matching track whose axis is not X, Y or Z is still
    /// evaluated, but the default branch discards its value.
    /// </summary>
    public static Vector3 GetDimensionAtTime(SequenceModel sequenceModel, DestinationDimension destinationDimension, float time)
    {
        Vector3 retVal = Vector3.zero;

        foreach (TrackModel trackModel in sequenceModel.TrackModelList)
        {
            int foundAxis = 0;

            if (trackModel.DestinationDimension == destinationDimension)
            {
                foundAxis++;

                float trackValue = GetTrackAtTime(trackModel, time);

                switch (trackModel.DestinationAxis)
                {
                    case Axis.X:
                        retVal.x = trackValue;
                        break;

                    case Axis.Y:
                        retVal.y = trackValue;
                        break;

                    case Axis.Z:
                        retVal.z = trackValue;
                        break;

                    default:
                        break;
                }
            }

            if (foundAxis == 3)
            {
                break;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Uses the same search and clamping as GetTrackAtTime but over whole transforms; an empty
    /// cache yields a new TransformObject with zero vectors.
    /// </summary>
    public static TransformObject GetSequenceAtTime(SequenceModel sequenceModel, float time)
    {
        TransformObject retVal = new TransformObject();

        int index = FindClosestTimeIndex(sequenceModel, time);

        if (index == -1)
        {
            return retVal;
        }

        float beforeTime = sequenceModel.Cache[index].Time;
        TransformObject beforeValue = sequenceModel.Cache[index].Transform;

        // Before the first sample the index is 0 and beforeTime ≥ time, so the first sample is
        // returned. The last index means time is at or past the end.
        if (beforeTime >= time || index == sequenceModel.Cache.Count - 1)//index is the last one in the cache
        {
            retVal = beforeValue;
        }
        else
        {
            float afterTime = sequenceModel.Cache[index + 1].Time;
            TransformObject afterValue = sequenceModel.Cache[index + 1].Transform;

            if (afterTime <= time)
            {
                retVal = afterValue;
            }
            else//find intermediate values
            {
                retVal = LinearTween(beforeTime, beforeValue, afterTime, afterValue, time);
            }
        }

        return retVal;
    }

    /// <summary>
    /// Clamps to the first or last cached sample outside the cached range and interpolates between
    /// the bracketing pair inside it. Example: times 0 and 1 with values 10 and 20 at time 0.25
    /// give index 0 and 10 + 10 × 0.25 = 12.5. An empty cache returns 0.
    /// </summary>
    public static float GetTrackAtTime(TrackModel trackModel, float time)
    {
        float retVal = 0f;

        int index = FindClosestTimeIndex(trackModel, time);

        if (index == -1)
        {
            return retVal;
        }

        float beforeTime = trackModel.Cache[index].Time;
        float beforeValue = trackModel.Cache[index].Value;

        if (beforeTime >= time || index == trackModel.Cache.Count - 1)//index is the last one in the cache
        {
            retVal = beforeValue;
        }
        else
        {
            float afterTime = trackModel.Cache[index + 1].Time;
            float afterValue = trackModel.Cache[index + 1].Value;

            if (afterTime <= time)
            {
                retVal = afterValue;
            }
            else//find intermediate values
            {
                retVal = LinearTween(beforeTime, beforeValue, afterTime, afterValue, time);
            }
        }

        return retVal;
    }

    /// <summary>
    /// Unlike the other overloads, this reads SourceRecording.TimeList and scales each time by
    /// LengthMultiplier. Element 0 is read before any count check, so the list must not be empty.
    /// Example: times 0, 0.5, 1 with multiplier 2 become 0, 1, 2, and time 1.5 returns 1.
    /// </summary>
    public static int FindClosestTimeIndex(ItemModel itemModel, float time)
    {
        RecordingModel recordingModel = itemModel.SourceRecording;

        if (time < recordingModel.TimeList[0] * itemModel.LengthMultiplier)
        {
            return 0;
        }

        for (int i = 0; i < recordingModel.TimeList.Count; i++)
        {
            if (recordingModel.TimeList[i] * itemModel.LengthMultiplier > time)
            {
                return i - 1;
            }
        }

        return recordingModel.TimeList.Count - 1;
    }

    /// <summary>
    /// A linear scan that returns the last sample whose time is ≤ time. It returns 0 before the
    /// first sample and −1 for an empty cache, and its results only make sense when times ascend.
    /// </summary>
    public static int FindClosestTimeIndex(TrackModel trackModel, float time)
    {
        if (trackModel.Cache.Count == 0)
        {
            return -1;
        }

        if (time < trackModel.Cache[0].Time)
        {
            return 0;
        }

        for (int i = 0; i < trackModel.Cache.Count; i++)
        {
            if (trackModel.Cache[i].Time > time)
            {
                return i - 1;
            }
        }

        return trackModel.Cache.Count - 1;
    }

    public static int FindClosestTimeIndex(SequenceModel sequenceModel, float time)
    {
        if (sequenceModel.Cache.Count == 0)
        {
            return -1;
        }

        if (time < sequenceModel.Cache[0].Time)
        {
            return 0;
        }

        for (int i = 0; i < sequenceModel.Cache.Count; i++)
        {
            if (sequenceModel.Cache[i].Time > time)
            {
                return i - 1;
            }
        }

        return sequenceModel.Cache.Count - 1;
    }


    /// <summary>
    /// Callers only pass a time strictly between the endpoints, so diffTime is positive. The
    /// equality checks return the exact endpoint values without rounding.
    /// </summary>
    private static float LinearTween(float startTime, float startValue, float endTime, float endValue, float time)
    {
        if (time == startTime)
        {
            return startValue;
        }
        else if (time == endTime)
        {
            return endValue;
        }

        float diffTime = endTime - startTime;
        float diffValue = endValue - startValue;

        float progress = (time - startTime) / diffTime;

        return startValue + (diffValue * progress);
    }

    /// <summary>
    /// Rotation is blended per component like position. Vector3.Lerp clamps progress to [0, 1]
    /// while the field-of-view formula does not, but the caller only reaches this with progress
    /// inside that range.
    /// </summary>
    private static TransformObject LinearTween(float startTime, TransformObject startTransform, float endTime, TransformObject endTransform, float time)
    {
        if (time == startTime)
        {
            return startTransform;
        }
        else if (time == endTime)
        {
            return endTransform;
        }

        float diffTime = endTime - startTime;

        float progress = (time - startTime) / diffTime;

        Vector3 position = Vector3.Lerp(startTransform.Position, endTransform.Position, progress);

        Vector3 rotation = Vector3.Lerp(startTransform.Rotation, endTransform.Rotation, progress);

        Vector3 scale = Vector3.Lerp(startTransform.Scale, endTransform.Scale, progress);

        float diffFieldOfView = endTransform.FieldOfView - startTransform.FieldOfView;
        float fieldOfView = startTransform.FieldOfView + (diffFieldOfView * progress);

        return new TransformObject(position, rotation, scale, fieldOfView);
    }
}
