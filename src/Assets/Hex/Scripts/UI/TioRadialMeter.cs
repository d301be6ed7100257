/*
 * Shows a fraction as a radial image fill, starting empty, and turns on the complete marker at 1
 * or more.
 */
using UnityEngine;

public class TioRadialMeter : MonoBehaviour
{
	[SerializeField] UnityEngine.UI.Image Fill;
	[SerializeField] GameObject CompleteIndicator;
	
	public void Awake()
	{
		SetFill(0);
	}
	
	public void SetFill(float perc)
	{
		Fill.fillAmount = perc;
		CompleteIndicator.SetActive(perc >= 1);
	}
}
