/*
 * Moves the target along a named iTweenPath with iTween.MoveTo, passing time, ease and the local
 * flag. When the move ends, iTween calls PathMoveToTweenCallback on this object with the
 * completion action.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
	public class PathMoveToTween : AbstractTween
	{
		public float time = 0;
		public string iTweenPathName;
		public bool isLocal;
		public iTween.EaseType easeType;
		
		protected override void PlayStart(Action callback)
		{
			var path = iTweenPath.GetPath(iTweenPathName);
			
			Hashtable hash = new Hashtable();
			hash.Add("path", path);
			hash.Add("time", time);
			hash.Add("isLocal", isLocal);
			hash.Add("easeType", easeType.ToString());
			hash.Add("oncompletetarget", this.gameObject);
			hash.Add("oncomplete", "PathMoveToTweenCallback");
			hash.Add("oncompleteparams", callback);
			iTween.MoveTo(target, hash);
		}
		
		protected void PathMoveToTweenCallback(Action callback)
		{
			callback();
		}
	}
}
