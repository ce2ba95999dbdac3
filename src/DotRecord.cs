/*
 * Keeps three serializable integer arrays for bows, arrows and sights and reports how many entries
 * each one holds. A null array counts as zero entries, so a record that lacks an array still gives
 * a count without throwing.
 */
using UnityEngine;

[System.Serializable]
public class DotRecord
{
    public int[] bows;

    public int[] arrows;

    public int[] sights;


    public DotRecord() { }

    /// <summary>
    /// Adds the three array lengths, with any null array counting as 0. For example, 2 bows, no
    /// arrows array and 3 sights give 2 + 0 + 3 = 5. Only the lengths are counted, not the stored
    /// values.
    /// </summary>
    public int GetTotalDots()
    {
        int result = 0;
        
        int bowResult = 0;
        int arrowResult = 0;
        int sightResult = 0;
        if (bows != null)
        {
            bowResult = bows.Length;
        }
        Debug.Log("TtttTTTTTTTTTTTTTTTTTTTTTTTTTTTTTttttttTTTTTTTTTTTTT1");
        if (arrows != null)
			{
            arrowResult = arrows.Length;
        }
        Debug.Log("TtttTTTTTTTTTTTTTTTTTTTTTTTTTTTTTttttttTTTTTTTTTTTTT2");
        if (sights != null)
        {
            sightResult = sights.Length;
        }
        Debug.Log("TtttTTTTTTTTTTTTTTTTTTTTTTTTTTTTTttttttTTTTTTTTTTTTT3");
        result = bowResult + arrowResult + sightResult;

        return result;
    }

	/// <summary>
	/// Uses the same null-as-zero rule as the total, applied to a single array.
	/// </summary>
	public int GetBowDots()
	{
		int result = 0;
		if (bows != null)
		{
			result = bows.Length;
		}
		return result;
	}
	public int GetArrowDots()
	{
		int result = 0;
		if (arrows != null)
		{
			result = arrows.Length;
		}
		return result;
	}
	public int GetSightDots()
	{
		int result = 0;
		if (sights != null)
		{
			result = sights.Length;
		}
		return result;
	}

}
