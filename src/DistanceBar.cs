using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sign beside the lane showing the target distance in metres.
/// </summary>
public class DistanceBar : MonoBehaviour
{
	public int Meter { get; set; }

	[SerializeField]
	private Text meterText;

	void Start()
	{
		SetMeter(Meter);
	}

	public void SetMeter(int meter)
	{
		Meter = meter;
		meterText.text = meter + "m";
	}
}
