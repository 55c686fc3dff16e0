/*
 * Measures real time played since the doll last took damage and raises a stop event once it
 * reaches _maxTimeWithoutDamage. A play event starts a per-frame accumulator, damage resets it,
 * and reaching the limit disposes the accumulator, zeroes the time and emits stop.
 */
using System;
using System.Linq;
using GARRINO.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace GARRINO.Core
{
    /// <summary>
    /// ゲーム時間を扱うクラス。主に開始と終了を管理する。
    /// </summary>
    public class GameTimeManager:MonoBehaviour,IObservableGameTime
    {
	    /// <summary>
	    /// ダメージを受けていない時間
	    /// </summary>
	    [SerializeField]
	    private FloatReactiveProperty _timeWithoutDamage;
	    
	    /// <summary>
	    /// ゲームを終了するダメージを受けていない時間
	    /// </summary>
	    [SerializeField]
	    private float _maxTimeWithoutDamage;
	    
	    /// <summary>
	    /// タイムスケール
	    /// </summary>
	    [SerializeField]
	    private float _timeScale;
        
	    /// <summary>
	    /// ゲーム開始ストリーム
	    /// </summary>
	    private Subject<Unit> _playStream;
	    
	    /// <summary>
	    /// ゲーム終了時間ストリーム
	    /// </summary>
	    private Subject<Unit> _stopStream;

		/// <summary>
		/// Use this for initialization
		/// </summary>
		private void Start ()
		{
			Time.timeScale = _timeScale;
			var playButton = GameObject.FindGameObjectsWithTag (Tag.UI.Main.PlayButton).Single ().GetComponent<UI.Main.IObservablePlay> ();
			var disposables = new CompositeDisposable();
			playButton.OnPlayObservable().Subscribe(_ => {
				_playStream.OnNext(Unit.Default);
				// The variable is reassigned, and the stop handler reads it only when it fires, so
				// it disposes the accumulator from the latest play.
				disposables = new CompositeDisposable();
				this.gameObject.UpdateAsObservable().Subscribe(__ => {
					// Dividing the scaled deltaTime by timeScale gives real seconds: at scale 2 a
					// 0.016 s frame reports 0.032 and adds 0.016. A scale of 0 is skipped so no
					// division by zero occurs.
					if(Time.timeScale!=0) _timeWithoutDamage.Value+=Time.deltaTime/Time.timeScale;
				}).AddTo(disposables);
			});
			var doll = GameObject.FindGameObjectWithTag(Tag.Doll.Core);
			doll.GetComponent<Doll.IDamageAsObservable>().OnDamageAsObservable().Subscribe(hitData=>{
				_timeWithoutDamage.Value=0;
			});
			_timeWithoutDamage.Where(time=>time>=_maxTimeWithoutDamage).Subscribe(_=>{
				// The accumulator is disposed before resetting, so no frame adds time after the
				// limit is reached.
				disposables.Dispose();
				_timeWithoutDamage.Value=0;
				_stopStream.OnNext(Unit.Default);
			});
		}

	    public IObservable<Unit> OnGamePlayAsObservable()
	    {
		    return _playStream??(_playStream=new Subject<Unit>());
	    }

	    public IObservable<Unit> OnGameStopAsObservable()
	    {
		    return _stopStream??(_stopStream=new Subject<Unit>());
	    }
    }
}
