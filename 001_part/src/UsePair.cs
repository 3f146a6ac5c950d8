/*
 * Fills one row with a use's name and its effect, prefixed with a plus sign.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsePair : MonoBehaviour
{
	[Header("Item Info")]
	[SerializeField]
	private Text _repairUse;
	[SerializeField]
	private Text _repairAmount;
	
	public void Init(ItemData.UsePair usePair)
	{
		_repairUse.text = usePair.Use.ToString();
		_repairAmount.text = "+" + usePair.Effect;
	}
}
