// Replacement for the EnergyBar of an outside UI package that can't be had: the bar's value and
// maximum, with nothing drawn.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
	public int valueCurrent;
	public int valueMax = 100;

	// Keeps the value within 0..valueMax.
	public void SetValueCurrent(int value)
	{
		valueCurrent = Mathf.Max(0, Mathf.Min(value, valueMax));
	}

	public void SetValueMax(int value)
	{
		valueMax = value;
	}
}
