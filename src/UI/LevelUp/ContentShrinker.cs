/*
 * On start, sets this RectTransform's height to 1825 on iPhone or before the tutorial is done,
 * keeping its width.
 */
using UnityEngine;

namespace GARRINO.UI.LevelUp
{
	public class ContentShrinker : MonoBehaviour
	{
		private void Start()
		{
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Shrink();
			}


			if(GARRINO.Common.PlayerPrefsManager.DoneTutorial == false)
			{
				Shrink();
			}
		}


		void Shrink()
		{
			var transform = GetComponent<RectTransform>();
			var size = transform.sizeDelta;
			size.y = 1825;
			transform.sizeDelta = size;
		}
	}
}
