/*
 * Drives one level-up button's look and clickability. Setup picks the icon by type and stores the
 * on sprite, and Fetch then draws a Lock, Enable or Disable state with the level and cost. Click,
 * from IClickable, forwards to the OnClickAsObservable stream only while the button is clickable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using GARRINO.Common;
using GARRINO.Core;

namespace GARRINO.UI.LevelUp
{
	public class LevelUpButtonPresenter : MonoBehaviour, Main.IClickable
	{
		/*
		 * 
		 * Basis Resource
		 * 
		 */
		[SerializeField] Image _bg;
		[SerializeField] Image _icon;
		[SerializeField] List<LevelUpButtonTypeSpritePair> _spriteMap;
		/// <summary>
		/// Searched for by name on every access rather than cached, unlike the child parts below.
		/// </summary>
		Image _disable
		{
			get
			{
				return this.gameObject.Descendants().First(g => g.name == "Disable").GetComponent<Image>();
			}
		}
		Text _level;
		Text _cost;
		Image _key;
		Sprite _onSprite;


		/*
		 * 
		 * Set
		 * 
		 */
		Text GetLevel()
		{
			// Found by child name on first use and cached; First throws if no child has that name.
			return this._level ?? (this._level = this.gameObject.Descendants().First(g => g.name == "Level").GetComponent<Text>());
		}
	
		Text GetCost()
		{
			return this._cost ?? (this._cost = this.gameObject.Descendants().First(g => g.name == "Cost").GetComponent<Text>());
		}

		public Image GetKey()
		{
			return this._key ?? (this._key = this.gameObject.Descendants().First(go => go.name == "Key").GetComponent<Image>());
		}


		/*
		 * 
		 * Button
		 * 
		 */
		Subject<Unit> clickStream;
		bool clickable = false;


		public void Setup(Sprite on, Sprite off, LevelUpButtonType type)
		{
			this.CacheSprites(on, off);
			// Throws if _spriteMap holds no pair for this type.
			this._icon.sprite = this._spriteMap.First(m => m.type == type).sprite;
			this._icon.SetNativeSize();			
		}


		public void CacheSprites(Sprite on, Sprite off)
		{
			this._onSprite = on;
		}


		public void Fetch(LevelUpButtonType type, int level, int cost, LevelUpButtonState state)
		{
			// Level 10 is the cap: it shows "Lv.MAX" in red and is never clickable. The Disable
			// overlay at alpha 0.5 marks every state that cannot be clicked.
			switch(state)
			{
			// The lock key is shown while the level, cost and icon are made clear.
			case LevelUpButtonState.Lock:
				this.GetKey().color = Consts.s_visibleColor;
				this.GetLevel().color = Consts.s_clearColor;
				this._bg.sprite = _onSprite;
				this._icon.color = Consts.s_clearColor;
				this.clickable = false;
				this.GetCost().color = Consts.s_clearColor;
				this._disable.color = new Color(0f, 0f, 0f, 0.5f);
				break;
			case LevelUpButtonState.Enable:
				this.GetCost().text = cost.ToString();
				this.GetLevel().text = (level == 10) ? "Lv.MAX" : "Lv." + level.ToString();
				if(level == 10)
				{
					this.GetLevel().color = Color.red;
					this._disable.color = new Color(0f, 0f, 0f, 0.5f);
					this.clickable = false;
				}
				else
				{
					this._disable.color = Consts.s_clearColor;
					this.clickable = true;
				}
				this._bg.sprite = this._onSprite;
				// Amount and Money icons keep whatever colour they already have.
				if(type != LevelUpButtonType.Amount && type != LevelUpButtonType.Money)
				{
					this._icon.color = Consts.s_visibleColor;
				}
				break;
			case LevelUpButtonState.Disable:
				this.GetCost().text = cost.ToString();
				this.GetLevel().text = (level == 10) ? "Lv.MAX" : "Lv." + level.ToString();
				if(level == 10)
				{
					this.GetLevel().color = Color.red;
				}
				this._bg.sprite = this._onSprite;
				if(type != LevelUpButtonType.Amount && type != LevelUpButtonType.Money)
				{
					this._icon.color = Consts.s_visibleColor;
				}
				this.clickable = false;
				this._disable.color = new Color(0f, 0f, 0f, 0.5f);
				break;
			}
		}


		/// <summary>
		/// Changes only whether clicks pass through; the visuals stay as Fetch last drew them.
		/// </summary>
		public void ChangeButtonState(LevelUpButtonState state)
		{
			this.clickable = state == LevelUpButtonState.Enable ? true : false;
		}


		public IObservable<Unit> OnClickAsObservable()
		{
			return this.clickStream ?? (this.clickStream = new Subject<Unit>());
		}


		public void Click()
		{
			if(this.clickable == true)
			{
				this.clickStream.OnNext(Unit.Default);
			}
		}
	}


	/// <summary>
	/// Serializable so _spriteMap pairs can be filled in the inspector.
	/// </summary>
	[Serializable]
	public class LevelUpButtonTypeSpritePair
	{
		public LevelUpButtonType type;
		public Sprite sprite;
	}	
}
