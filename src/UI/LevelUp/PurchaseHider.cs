/*
 * On start, deactivates its own GameObject when running on iPhone or while the tutorial is not yet
 * done.
 */
using UnityEngine;

namespace GARRINO.UI.LevelUp
{
	public class PurchaseHider : MonoBehaviour
	{
		private void Start()
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				this.gameObject.SetActive(false);
			}


			if(GARRINO.Common.PlayerPrefsManager.DoneTutorial == false)
			{
				this.gameObject.SetActive(false);
			}
		}
	}
}
