/*
 * Records the player's driving inputs during a level, in the editor only, and writes them as a
 * JSON replay when the level unloads. LateUpdate samples the keyboard and on-screen button state
 * each frame and keeps only changes, each stamped with the time since level load.
 */
using System;
using Crossing.Interface;
using FullInspector;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Crossing.Levels.Replays
{
	public struct InputSnapshot
	{
		public bool Up;
		public bool Down;
		public bool Left;
		public bool Right;
		public float Time;

		/// <summary>
		/// Compares the four directions only and ignores Time, so LateUpdate can drop snapshots
		/// that repeat the previous input.
		/// </summary>
		public bool Equals(InputSnapshot other)
		{
			return Up == other.Up && Down == other.Down && Left == other.Left && Right == other.Right;
		}
	}

	public class ReplayRecorder : BaseBehavior
	{
		private string filename;
		private List<InputSnapshot> snapshots = new List<InputSnapshot>();

		protected override void Awake()
		{
			base.Awake();

			// Outside the editor the component removes itself before subscribing to any level
			// events.
			if (!Application.isEditor)
			{
				Destroy(this);
				return;
			}

			LevelParent.Instance.OnLoadLevel.AddListener(delegate(Level level)
			{
				// Names the file after the scene plus the current UTC tick count.
				filename = level.Info.Instance.SceneName + "_" + DateTime.UtcNow.Ticks;
			}, true);

			LevelParent.Instance.OnUnloadLevel.AddListener(Save);
		}

		private void LateUpdate()
		{
			var input = new InputSnapshot
			{
				Up = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || ControlButton.Gas,
				Down = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) || ControlButton.Brake,
				Left = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || ControlButton.SteeringLeft,
				Right = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || ControlButton.SteeringRight,
				Time = UnityEngine.Time.timeSinceLevelLoad
			};

			if (snapshots.Count == 0)
			{
				snapshots.Add(input);
			}
			else
			{
				var lastInput = snapshots[snapshots.Count - 1];
				if (!input.Equals(lastInput))
				{
					snapshots.Add(input);
				}
			}
		}

		private void Save()
		{
			if (snapshots.Count > 0 && !String.IsNullOrEmpty(filename))
			{
				string filePath = Application.persistentDataPath + "/" + filename + ".replay";
				
				string jsonString = JsonConvert.SerializeObject(snapshots);

				File.WriteAllText(filePath, jsonString); 
			}

			// Reset even when nothing was written, so each level starts a fresh recording.
			filename = String.Empty;
			snapshots.Clear();
		}
	}
}
