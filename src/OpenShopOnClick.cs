/*
 * Opens the shop window on click, passing -1 and two nulls.
 */
using UnityEngine;

public class OpenShopOnClick : MonoBehaviourExt
{
	public void OnClick()
	{
		WindowsExt.ShowShop(-1, null, null);
	}
}
