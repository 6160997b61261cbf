/*
 * Converts Unity values into other units: positions are scaled through PIXELS_PER_MM, quaternions
 * become Euler angles in degrees for one of twelve rotation sequences, and lens zoom and field of
 * view are computed from each other. For rotations, UnityQuaternion2HitFilmEuler adjusts the
 * quaternion first. It then calls Quaternion2Euler, which builds five rotation-matrix terms for
 * the chosen sequence and hands them to TwoAxisRotion or ThreeAxisRotion to get radians. RadToDeg
 * turns those radians into degrees. The conversion methods are static and share no mutable state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Conversion
{
    private const float FILM_HORIZONTAL_SIZE = 36f;

    /// <summary>
    /// Used as a multiplier for positions and as a divisor in CalculateFOV; there both operands are
    /// divided by it, so it cancels out of their ratio.
    /// </summary>
    private const float PIXELS_PER_MM = 2.8352f;

    public Conversion()
    {
    }

    /// <summary>
    /// Multiplies by 1000, then by PIXELS_PER_MM, then by scale; for example 0.5 with scale 2 gives
    /// 0.5 × 1000 × 2.8352 × 2 = 2835.2.
    /// </summary>
    public static float UnityToHitFilmPosition(float value, float scale)
    {
        value *= 1000f;
        value *= PIXELS_PER_MM;
        value *= scale;
        return value;
    }

    /// <summary>
    /// Serves the sequences whose first and last axes match. The middle angle comes from Acos, so
    /// it lies in [0, π] and is NaN when r21 is outside [−1, 1]. The outer angles come from Atan2.
    /// Here the r11/r12 pair feeds x and the r31/r32 pair feeds z, the reverse of ThreeAxisRotion.
    /// </summary>
    public static Vector3 TwoAxisRotion(float r11, float r12, float r21, float r31, float r32)
    {
        Vector3 angles = default(Vector3);
        angles.x = Mathf.Atan2(r11, r12);
        angles.y = Mathf.Acos(r21);
        angles.z = Mathf.Atan2(r31, r32);
        return angles;
    }

    /// <summary>
    /// Serves the sequences with three distinct axes. The middle angle is Asin(r21), limited to
    /// [−π/2, π/2] and NaN when r21 leaves [−1, 1]. x comes from the r31/r32 pair and z from
    /// r11/r12.
    /// </summary>
    public static Vector3 ThreeAxisRotion(float r11, float r12, float r21, float r31, float r32)
    {
        Vector3 angles = default(Vector3);
        angles.x = Mathf.Atan2(r31, r32);
        angles.y = Mathf.Asin(r21);
        angles.z = Mathf.Atan2(r11, r12);
        return angles;
    }

    /// <summary>
    /// 57.29578 is 180/π, so π/2 becomes 90.
    /// </summary>
    public static float RadToDeg(float rad)
    {
        return rad * 57.29578f;
    }

    /// <summary>
    /// The steps run in a fixed order: component multipliers first, then the optional offset
    /// rotation, then extraction and degree conversion. As a result, the offset acts on the already
    /// scaled quaternion.
    /// </summary>
    public static Vector3 UnityQuaternion2HitFilmEuler(Quaternion quaternion, RotationSequence rotationSequence, float rotX = 0f, float rotY = 0f, float rotZ = 0f, float multiplierX = 1f, float multiplierY = 1f, float multiplierZ = 1f)
    {
        // Only x, y and z are scaled, not w, so a multiplier of −1 reverses the sense of rotation
        // about that axis. Other values change the quaternion's length, and the Asin/Acos steps
        // receive the terms built from it unchanged.
        quaternion.x *= multiplierX;
        quaternion.y *= multiplierY;
        quaternion.z *= multiplierZ;

        // Multiplying on the right applies the offset, given in degrees, in the quaternion's local
        // frame. When all three offsets are zero the multiply is skipped, because Quaternion.Euler
        // of a zero vector would leave the result as it is.
        if (rotX != 0f || rotY != 0f || rotZ != 0f)
        {
            quaternion = quaternion * Quaternion.Euler(new Vector3(rotX, rotY, rotZ));
        }

        // Quaternion2Euler yields radians, so each component is converted to degrees afterwards.
        Vector3 eulerAngles = Quaternion2Euler(quaternion, rotationSequence);
        eulerAngles.x = RadToDeg(eulerAngles.x);
        eulerAngles.y = RadToDeg(eulerAngles.y);
        eulerAngles.z = RadToDeg(eulerAngles.z);
        return eulerAngles;
    }

    /// <summary>
    /// Each case computes five entries of the rotation matrix implied by the quaternion and passes
    /// them in the order the helper expects. For the identity quaternion (w = 1) with ZYX the terms
    /// are 0, 1, 0, 0, 1, giving (0, 0, 0). With ZYZ they are 0, 0, 1, 0, 0, where Atan2(0, 0) also
    /// returns 0.
    /// </summary>
    public static Vector3 Quaternion2Euler(Quaternion quaternion, RotationSequence rotationSequence)
    {
        // Sequences that end on the axis they start with go to TwoAxisRotion; the others go to
        // ThreeAxisRotion.
        switch (rotationSequence)
        {
            case RotationSequence.ZYX:
                return ThreeAxisRotion(
                     2f * (quaternion.x * quaternion.y + quaternion.w * quaternion.z)
                    , quaternion.w * quaternion.w + quaternion.x * quaternion.x - quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , -2f * (quaternion.x * quaternion.z - quaternion.w * quaternion.y)
                    , 2f * (quaternion.y * quaternion.z + quaternion.w * quaternion.x)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x - quaternion.y * quaternion.y + quaternion.z * quaternion.z
                    );

            case RotationSequence.ZYZ:
                return TwoAxisRotion(
                     2f * (quaternion.y * quaternion.z - quaternion.w * quaternion.x)
                    , 2f * (quaternion.x * quaternion.z + quaternion.w * quaternion.y)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x - quaternion.y * quaternion.y + quaternion.z * quaternion.z
                    , 2f * (quaternion.y * quaternion.z + quaternion.w * quaternion.x)
                    , -2f * (quaternion.x * quaternion.z - quaternion.w * quaternion.y)
                    );

            case RotationSequence.ZXY:
                return ThreeAxisRotion(
                     -2f * (quaternion.x * quaternion.y - quaternion.w * quaternion.z)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x + quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , 2f * (quaternion.y * quaternion.z + quaternion.w * quaternion.x)
                    , -2f * (quaternion.x * quaternion.z - quaternion.w * quaternion.y)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x - quaternion.y * quaternion.y + quaternion.z * quaternion.z
                    );

            case RotationSequence.ZXZ:
                return TwoAxisRotion(
                     2f * (quaternion.x * quaternion.z + quaternion.w * quaternion.y)
                    , -2f * (quaternion.y * quaternion.z - quaternion.w * quaternion.x)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x - quaternion.y * quaternion.y + quaternion.z * quaternion.z
                    , 2f * (quaternion.x * quaternion.z - quaternion.w * quaternion.y)
                    , 2f * (quaternion.y * quaternion.z + quaternion.w * quaternion.x)
                    );
            case RotationSequence.YXZ:
                return ThreeAxisRotion(
                     2f * (quaternion.x * quaternion.z + quaternion.w * quaternion.y)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x - quaternion.y * quaternion.y + quaternion.z * quaternion.z
                    , -2f * (quaternion.y * quaternion.z - quaternion.w * quaternion.x)
                    , 2f * (quaternion.x * quaternion.y + quaternion.w * quaternion.z)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x + quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    );

            case RotationSequence.YXY:
                return TwoAxisRotion(
                    2f * (quaternion.x * quaternion.y - quaternion.w * quaternion.z)
                    , 2f * (quaternion.y * quaternion.z + quaternion.w * quaternion.x)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x + quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , 2f * (quaternion.x * quaternion.y + quaternion.w * quaternion.z)
                    , -2f * (quaternion.y * quaternion.z - quaternion.w * quaternion.x)
                    );
            case RotationSequence.YZX:
                return ThreeAxisRotion(
                    -2f * (quaternion.x * quaternion.z - quaternion.w * quaternion.y)
                    , quaternion.w * quaternion.w + quaternion.x * quaternion.x - quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , 2f * (quaternion.x * quaternion.y + quaternion.w * quaternion.z)
                    , -2f * (quaternion.y * quaternion.z - quaternion.w * quaternion.x)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x + quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    );

            case RotationSequence.YZY:
                return TwoAxisRotion(
                    2f * (quaternion.y * quaternion.z + quaternion.w * quaternion.x)
                    , -2f * (quaternion.x * quaternion.y - quaternion.w * quaternion.z)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x + quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , 2f * (quaternion.y * quaternion.z - quaternion.w * quaternion.x)
                    , 2f * (quaternion.x * quaternion.y + quaternion.w * quaternion.z)
                    );
            case RotationSequence.XYZ:
                return ThreeAxisRotion(
                    -2f * (quaternion.y * quaternion.z - quaternion.w * quaternion.x)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x - quaternion.y * quaternion.y + quaternion.z * quaternion.z
                    , 2f * (quaternion.x * quaternion.z + quaternion.w * quaternion.y)
                    , -2f * (quaternion.x * quaternion.y - quaternion.w * quaternion.z)
                    , quaternion.w * quaternion.w + quaternion.x * quaternion.x - quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    );

            case RotationSequence.XYX:
                return TwoAxisRotion(
                    2f * (quaternion.x * quaternion.y + quaternion.w * quaternion.z)
                    , -2f * (quaternion.x * quaternion.z - quaternion.w * quaternion.y)
                    , quaternion.w * quaternion.w + quaternion.x * quaternion.x - quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , 2f * (quaternion.x * quaternion.y - quaternion.w * quaternion.z)
                    , 2f * (quaternion.x * quaternion.z + quaternion.w * quaternion.y)
                    );
            case RotationSequence.XZY:
                return ThreeAxisRotion(
                    2f * (quaternion.y * quaternion.z + quaternion.w * quaternion.x)
                    , quaternion.w * quaternion.w - quaternion.x * quaternion.x + quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , -2f * (quaternion.x * quaternion.y - quaternion.w * quaternion.z)
                    , 2f * (quaternion.x * quaternion.z + quaternion.w * quaternion.y)
                    , quaternion.w * quaternion.w + quaternion.x * quaternion.x - quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    );

            case RotationSequence.XZX:
                return TwoAxisRotion(
                    2f * (quaternion.x * quaternion.z - quaternion.w * quaternion.y)
                    , 2f * (quaternion.x * quaternion.y + quaternion.w * quaternion.z)
                    , quaternion.w * quaternion.w + quaternion.x * quaternion.x - quaternion.y * quaternion.y - quaternion.z * quaternion.z
                    , 2f * (quaternion.x * quaternion.z + quaternion.w * quaternion.y)
                    , -2f * (quaternion.x * quaternion.y - quaternion.w * quaternion.z)
                    );

        }

        // Reached for any value not matched by the twelve cases. The error is logged before the
        // exception is thrown, so it reaches the console even if a caller catches the exception.
        Debug.LogError("No good sequence");
        throw new System.ArgumentOutOfRangeException("rotationSequence");
    }

    /// <summary>
    /// Returns the full angle in radians from 2·atan(half height / zoom). For example, a zoom of
    /// 500 and a height of 1000 give 2·atan(1) = π/2 ≈ 1.5708, which is 90°.
    /// </summary>
    public static float CalculateFOV(float lensZoomInPixels, int imagePlaneHeightInPixels)
    {
        float lensZoomInMm = lensZoomInPixels / PIXELS_PER_MM;
        float imagePlaneHeightInMm = imagePlaneHeightInPixels / PIXELS_PER_MM;
        // Returned as-is when the zoom is exactly zero, so the division never runs with a zero
        // divisor.
        float result = 0.001f;

        if (lensZoomInMm != 0f)
        {
            result = Mathf.Atan(imagePlaneHeightInMm * 0.5f / lensZoomInMm) * 2f;
        }

        return result;
    }


    /// <summary>
    /// Computes zoom = width / (2·tan(FOV/2)), with the width first multiplied by the pixel aspect
    /// ratio. For 90°, width 1920 and aspect 1 the result is 1920 / (2 · 1) = 960, in the same
    /// units as the width. A FOV of 0 makes the tangent 0, and the float division then yields
    /// infinity instead of throwing.
    /// </summary>
    public static float CalculateLensZoom(float horizontalFOVDegrees, int compositionWidth, float pixelAspectRatio)
    {
        // 0.0174532924 is π/180, converting degrees to radians.
        float horizontalFOVRadians = horizontalFOVDegrees * 0.0174532924f;
        float imageWidth = compositionWidth * pixelAspectRatio;
        return imageWidth / (2f * Mathf.Tan(horizontalFOVRadians / 2f));
    }
}
