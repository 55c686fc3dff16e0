/*
 * Stands in for the doll in tests. It turns pointer down, drag and up positions into world points
 * through the assigned camera, logs each point, and publishes it on one Vector3 stream. That
 * stream is created only when OnPositionObservable is first called.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.EventSystems;
using GARRINO.Doll;

namespace GARRINO.Test
{
	public class DollDummy :
		MonoBehaviour,
		IObservablePosition,
		IDragHandler,
		IPointerDownHandler,
		IPointerUpHandler
	{
		#region field

		private Subject<Vector3> _positionStream;

		[SerializeField] private Camera _camera;

		private Subject<Vector2> _beginStream = new Subject<Vector2>();
		private Subject<Vector2> _dragStream = new Subject<Vector2>();
		private Subject<Vector2> _endStream = new Subject<Vector2>();

		#endregion

		#region MonoBehaviour lifecycle

		void Start()
		{
			_beginStream.Subscribe(pos =>
			{
				// The Vector2 screen position widens to z 0. ScreenToWorldPoint reads z as the
				// distance from the camera, so the point is taken at the camera's own depth.
				var worldPos = _camera.ScreenToWorldPoint(pos);
				Debug.Log(worldPos);
				_positionStream.OnNext(worldPos);
			});

			_dragStream.Subscribe(pos =>
			{
				var worldPos = _camera.ScreenToWorldPoint(pos);
				Debug.Log(worldPos);
				_positionStream.OnNext(worldPos);
			});

			_endStream.Subscribe(pos =>
			{
				var worldPos = _camera.ScreenToWorldPoint(pos);
				Debug.Log(worldPos);
				_positionStream.OnNext(worldPos);
			});
		}

		#endregion

		#region IPointerDownHandler implementation

		public void OnPointerDown(PointerEventData data)
		{
			_beginStream.OnNext(data.position);
		}

		#endregion

		#region IDragHandler implementation

		public void OnDrag(PointerEventData data)
		{
			_dragStream.OnNext(data.position);
		}

		#endregion

		#region IPointerUpHandler implementation

		public void OnPointerUp(PointerEventData data)
		{
			_endStream.OnNext(data.position);
		}

		#endregion
		
		#region IObservablePosition implementation

		public IObservable<Vector3> OnPositionObservable()
		{
			// The same Subject is returned on every call, so all subscribers share one stream.
			return _positionStream ?? (_positionStream = new Subject<Vector3>());
		}

		#endregion

	}
}
