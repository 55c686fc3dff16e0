/*
 * Exposes pointer-down positions on this object as a lazily created stream.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GARRINO.UI.Common
{
    /// <summary>
    /// クリックするとStreamに流す
    /// </summary>
    public class TutorialEventListener : MonoBehaviour, IPointerDownHandler {
        private Subject<Vector2> eventStream;

        public void OnPointerDown(PointerEventData data)
        {
            // Presses that arrive before anyone has called OnClickAsObservable are dropped.
            if (this.eventStream != null)
            {
                // The position is in screen pixels, as given by the event data.
                this.eventStream.OnNext(data.position);
            }
        }

        public IObservable<Vector2> OnClickAsObservable()
        {
            return this.eventStream ?? (this.eventStream = new Subject<Vector2>());
        }
    }
}
