/*
 * Finds the room's named child sprites (floor, roof, two side walls and three back panels), places
 * and scales them from the serialized margins and thicknesses, and shows or hides them by
 * switching between a half-transparent green and a fully transparent color. Draw stores the area
 * types it was given, and that cached list decides which parts GetBoundsList and
 * GetRoomAreaDetailTypeWithPosition report. The other lookups use the renderer bounds directly.
 * Setup must run before any other member, because every method dereferences the renderers it
 * assigns. When the game state turns to Play, all parts are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;
using GARRINO.Core;
using GARRINO.Common;

namespace GARRINO.Room
{
	public class RoomAreaDrawer :
		MonoBehaviour,
		IGettableBoundsList,
		IGettableRoomAreaDetailType,
		IRoomAreaDetailTypeableWithPosition,
		IBoundsWithRoomAreaDetailType
	{
		#region field

		/// <summary>
		/// Last list passed to Draw. Clear changes only colors, so after a Clear the cache-based
		/// queries still report the types from the most recent Draw.
		/// </summary>
		[SerializeField]private List<RoomAreaType> _cachedRoomAreaTypes;

		[SerializeField]private float _horizontalMargin;
		[SerializeField]private float _wallHeight;
		[SerializeField]private float _topMargin;
		[SerializeField]private float _bottomMargin;
		[SerializeField]private float _verticalWidth;
		[SerializeField]private float _wallY;
		[SerializeField]private Rect _backRect;
		[SerializeField]private Rect _maskRect;

		/// <summary>
		/// Roof and floor take this as their y scale, and side walls take _leftRightThickness as
		/// their x scale; both also shift the part inward by half their value.
		/// </summary>
		[SerializeField]private float _roofFloorThickness;
		[SerializeField]private float _leftRightThickness;

		//光る部分のゲームオブジェクト
		SpriteRenderer _floor;
		SpriteRenderer _roof;
		SpriteRenderer _leftWall;
		SpriteRenderer _rightWall;
		/// <summary>
		/// Filled in the order CenterBack, LeftBack, RightBack; the index-based placement in Setup
		/// depends on that order.
		/// </summary>
		List<SpriteRenderer> _backs;

		//見えなくなるためのカラー
		Color _clearColor = new Color(1, 1, 1, 0);
		//見えるためのカラー
		Color _visibleColor = new Color(0, 1, 0, 0.5f);

		#endregion

		#region MonoBehaviour lifecycle

		void Start()
		{
			// Setup runs first because the Clear calls below write colors on the renderers it
			// looks up.
			Setup();

			//ゲーム開始なら描画をClearにする
			GameObject.FindGameObjectsWithTag(Tag.Core.MainController)
				.Single()
				.GetComponent<IObservableGameState>()
				.OnGameStateObservable()
				.StartWith(GameState.Stop)
				.Where(state => state == GameState.Play)
				.Subscribe(_ => Clear());

			//最初はClearしておけ（暫定）
			Clear();
		}

		#endregion

		#region Public methods

		public void Setup()
		{
			// The query is lazy, so each First below walks the hierarchy again. First throws if a
			// child with that exact name is missing.
			var wallRenderers = gameObject
				.Descendants()
				.OfComponent<SpriteRenderer>();

			//描く要素を取得しておく
			_floor = wallRenderers.First(wall => wall.name == "Floor");
			_leftWall = wallRenderers.First(wall => wall.name == "LeftWall");
			_rightWall = wallRenderers.First(wall => wall.name == "RightWall");
			_roof = wallRenderers.First(wall => wall.name == "Roof");

			_backs = new List<SpriteRenderer>();

			_backs.Add(wallRenderers.First(wall => wall.name == "CenterBack"));
			_backs.Add(wallRenderers.First(wall => wall.name == "LeftBack"));
			_backs.Add(wallRenderers.First(wall => wall.name == "RightBack"));

			// Back panels start visible, and Setup leaves every part visible until the Clear in
			// Start.
			_backs.ForEach(b => b.color = _visibleColor);

			//背面の位置を調整
			//Z-fighting（何か色々が重なった状態でいい感じに描画されない）を防止するためにマジックナンバーっぽく調整
			_backs[0].transform.localPosition = new Vector3(0, -65, 0);
			_backs[0].transform.localScale = new Vector3(130, 380, 1);

			_backs[1].transform.localPosition = new Vector3(-130, 70, 0);
			_backs[1].transform.localScale = new Vector3(130, 650, 1);

			_backs[2].transform.localPosition = new Vector3(130, 70, 0);
			_backs[2].transform.localScale = new Vector3(130, 650, 1);

			//床を調整
			_floor.color = _visibleColor;

			// Puts the floor center half a thickness plus the bottom margin above the lower edge
			// of the s_height span, e.g. s_height 1000, thickness 20 and margin 10 give y = -500 +
			// 10 + 10 = -480. The roof below mirrors this from the top.
			_floor.transform.localPosition = new Vector3(0, -Consts.s_height / 2 + _roofFloorThickness / 2 + _bottomMargin);
			_floor.transform.localScale = new Vector3(_verticalWidth, _roofFloorThickness, 0);

			//天井を調整
			_roof.color = _visibleColor;

			_roof.transform.localPosition = new Vector3(0, Consts.s_height / 2 - _roofFloorThickness / 2 - _topMargin);
			_roof.transform.localScale = new Vector3(_verticalWidth, _roofFloorThickness, 0);

			//左端を調整
			_leftWall.color = _visibleColor;

			// Same inset rule on x for the walls: s_width 1600, thickness 20 and margin 10 put the
			// left wall at -800 + 10 + 10 = -780 and the right wall at +780.
			_leftWall.transform.localPosition = new Vector3(-Consts.s_width / 2 + _leftRightThickness / 2 + _horizontalMargin, _wallY, 0);
			_leftWall.transform.localScale = new Vector3(_leftRightThickness, _wallHeight, 1);

			//右端を調整
			_rightWall.color = _visibleColor;

			_rightWall.transform.localPosition = new Vector3(Consts.s_width / 2 - _leftRightThickness / 2 - _horizontalMargin, _wallY, 0);
			_rightWall.transform.localScale = new Vector3(_leftRightThickness, _wallHeight, 1);

		}

		//ここに渡される表示する要素を元に透明度を変化させる
		public void Draw(List<RoomAreaType> types)
		{
			_cachedRoomAreaTypes = types;

			// One Wall flag toggles both side walls and one Back flag toggles all three back
			// panels; any part whose type is absent becomes transparent.
			_floor.color = types.Contains(RoomAreaType.Floor) ? _visibleColor : _clearColor;
			_roof.color = types.Contains(RoomAreaType.Roof) ? _visibleColor : _clearColor;

			_leftWall.color = types.Contains(RoomAreaType.Wall) ? _visibleColor : _clearColor;
			_rightWall.color = types.Contains(RoomAreaType.Wall) ? _visibleColor : _clearColor;
			_backs.ForEach(b => b.color = types.Contains(RoomAreaType.Back) ? _visibleColor : _clearColor);
		}

		/// <summary>
		/// Results come in a fixed order: floor, roof, the three backs, then left and right wall.
		/// The list is empty when the cache holds none of the four types.
		/// </summary>
		public List<Bounds> GetBoundsList()
		{
			var result = new List<Bounds>();

			if(_cachedRoomAreaTypes.Contains(RoomAreaType.Floor))
			{
				result.Add(_floor.bounds);
			}
			if (_cachedRoomAreaTypes.Contains(RoomAreaType.Roof))
			{
				result.Add(_roof.bounds);
			}
			if (_cachedRoomAreaTypes.Contains(RoomAreaType.Back))
			{
				result.AddRange(_backs.Select(b => b.bounds));
			}
			if (_cachedRoomAreaTypes.Contains(RoomAreaType.Wall))
			{
				result.Add(_leftWall.bounds);
				result.Add(_rightWall.bounds);
			}

			return result;
		}

		/// <summary>
		/// Checks run in the order floor, roof, left wall, right wall, back, and the first hit
		/// wins. A point inside both the floor and a wall reports Floor. A part missing from the
		/// cache is skipped even when the point is inside it.
		/// </summary>
		public RoomAreaDetailType GetRoomAreaDetailTypeWithPosition(Vector3 position)
		{
			if(_floor.bounds.Contains(position) && _cachedRoomAreaTypes.Contains(RoomAreaType.Floor))
			{
				return RoomAreaDetailType.Floor;
			}
			if (_roof.bounds.Contains(position) && _cachedRoomAreaTypes.Contains(RoomAreaType.Roof))
			{
				return RoomAreaDetailType.Roof;
			}
			if (_leftWall.bounds.Contains(position) && _cachedRoomAreaTypes.Contains(RoomAreaType.Wall))
			{
				return RoomAreaDetailType.LeftWall;
			}
			if (_rightWall.bounds.Contains(position) && _cachedRoomAreaTypes.Contains(RoomAreaType.Wall))
			{
				return RoomAreaDetailType.RightWall;
			}
			if (_backs.Any(b => b.bounds.Contains(position)) && _cachedRoomAreaTypes.Contains(RoomAreaType.Back))
			{
				return RoomAreaDetailType.Back;
			}
			return RoomAreaDetailType.None;
		}

		/// <summary>
		/// Same ordered bounds test as above but ignores the Draw cache, so hidden parts still
		/// match.
		/// </summary>
		public RoomAreaDetailType GetRoomAreaDetailTypeWithPositionWithoutCache(Vector3 position)
		{
			if (_floor.bounds.Contains(position))
			{
				return RoomAreaDetailType.Floor;
			}
			if (_roof.bounds.Contains(position))
			{
				return RoomAreaDetailType.Roof;
			}
			if (_leftWall.bounds.Contains(position))
			{
				return RoomAreaDetailType.LeftWall;
			}
			if (_rightWall.bounds.Contains(position))
			{
				return RoomAreaDetailType.RightWall;
			}
			if (_backs.Any(b => b.bounds.Contains(position)))
			{
				return RoomAreaDetailType.Back;
			}
			return RoomAreaDetailType.None;
		}

		/// <summary>
		/// Picks the part whose bounds are nearest to the point (squared distance, 0 when inside).
		/// OrderBy is stable, so ties such as a point inside two parts resolve in the listed order.
		/// Unlike the methods above, this never returns None.
		/// </summary>
		public RoomAreaDetailType Get(Vector3 position)
		{
			var renderers = new List<KeyValuePair<RoomAreaDetailType, SpriteRenderer>>();
			renderers.Add(new KeyValuePair<RoomAreaDetailType, SpriteRenderer>(RoomAreaDetailType.Floor, _floor));
			renderers.Add(new KeyValuePair<RoomAreaDetailType, SpriteRenderer>(RoomAreaDetailType.Roof, _roof));
			renderers.Add(new KeyValuePair<RoomAreaDetailType, SpriteRenderer>(RoomAreaDetailType.LeftWall, _leftWall));
			renderers.Add(new KeyValuePair<RoomAreaDetailType, SpriteRenderer>(RoomAreaDetailType.RightWall, _rightWall));

			_backs.ForEach(b => renderers.Add(new KeyValuePair<RoomAreaDetailType, SpriteRenderer>(RoomAreaDetailType.Back, b)));

			var orderResult = renderers.OrderBy(kvp => kvp.Value.bounds.SqrDistance(position));

			return orderResult.First().Key;
		}

		/// <summary>
		/// Only the four parts listed below are keys. Asking for Back or None makes the indexer
		/// throw KeyNotFoundException.
		/// </summary>
		public Bounds BoundsWithRoomAreaDetaileType(RoomAreaDetailType roomAreaDetailType)
		{
			var dictionary = new Dictionary<RoomAreaDetailType, Bounds>()
			{
				{ RoomAreaDetailType.Roof, _roof.bounds },
				{ RoomAreaDetailType.Floor, _floor.bounds },
				{ RoomAreaDetailType.LeftWall, _leftWall.bounds },
				{ RoomAreaDetailType.RightWall, _rightWall.bounds },
			};

			return dictionary[roomAreaDetailType];
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Hides every part but leaves _cachedRoomAreaTypes as it was.
		/// </summary>
		private void Clear()
		{
			_floor.color = _clearColor;
			_roof.color = _clearColor;
			_leftWall.color = _clearColor;
			_rightWall.color = _clearColor;
			_backs.ForEach(b => b.color = _clearColor);
		}

		#endregion

	}
}
