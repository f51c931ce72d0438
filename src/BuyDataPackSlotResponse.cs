using UnityEngine;

/// <summary>
/// Reply to "buyDataPackSlot"; 0 or less slots means the purchase failed.
/// </summary>
[System.Serializable]
public class BuyDataPackSlotResponse
{
	public int numPackEditSlots;
}
