/*
 * Shows the current amount in this Text, coloured by FacilityTextColor, updating each time the
 * IAmount on the object tagged Tag.Core.Amount emits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using GARRINO.Common;
using GARRINO.Core;
using GARRINO.UI.LevelUp;

namespace GARRINO.UI.Main
{
	public class AmountPresenter : MonoBehaviour
	{
		void Start()
		{
			var text = GetComponent<Text>();

			GameObject.FindGameObjectWithTag(Tag.Core.Amount).GetComponent<IAmount>().OnObservableAmount().Subscribe((amount) =>
			{
				text.color = FacilityTextColor.Get(amount);
				text.text = amount.ToString();
			});
		}
	}
}
