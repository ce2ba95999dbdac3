using System;

/// <summary>
/// Shooting result of a single shot
/// </summary>
[Serializable]
public class OneShotData
{
    public bool valid;

    // Water/circle or not
    public int result;

    // Distance from center of target, the further the less
    public float distance;

    // Shooting angle, the closer to ZERO the better
    public float angle;

    /// <summary>
    /// Floats print in the current culture's format, so the decimal separator can be a comma.
    /// </summary>
    public override string ToString()
    {
        return string.Format("Valid: {0}, Result: {1}, Distance: {2}, Angle: {3}",
            valid, result, distance, angle);
    }
}
