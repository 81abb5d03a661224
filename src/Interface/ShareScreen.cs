/*
 * End-of-run share screen. On entry it may replay the last recording, then spawns a tilted photo
 * card under PhotoParent for each score event that has a screenshot. The left and right arrows are
 * shown only if at least one card was made, and the album's cameras are cleared. Arrows and input
 * rotate the cards' sibling order to bring another card to the front. Leaving destroys the cards
 * and clears the album's screenshots, and the menu and retry exits lead to the main screen or
 * reload the current level.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using Crossing.Levels;
using Crossing.Utility;
using cydarel.Interface;

namespace Crossing.Interface {
	public class ShareScreen : MenuScreen {
		
		#region Inspector
		
		[InspectorCategory("Hierarchy")]
		public Button MenuButton;
		
		[InspectorCategory("Hierarchy")]
		public Button RetryButton;

		[InspectorCategory("Hierarchy")]
		public Transform PhotoParent;
		
		[InspectorCategory("Hierarchy")]
		public GameObject PhotoPrefab;

		[InspectorCategory("Hierarchy")]
		public GameObject ReplayPhotoPrefab;
		
		[InspectorCategory("Hierarchy")]
		public Button PhotoLeftButton;

		[InspectorCategory("Hierarchy")]
		public Button PhotoRightButton;
		
		#endregion
		
		#region Variables

		/// <summary>
		/// Time of the last accepted left or right change, used to ignore changes closer together
		/// than 0.2 seconds.
		/// </summary>
		private float lastChange;
		
		#endregion
		
		#region Menu

		public override void Initialize(Menu menu) {
			base.Initialize(menu);
			
			// Menu Button
			if (MenuButton) {
				MenuButton.onClick.AddListener(() => {
					Back();
				});
			}

			// Retry Button
			if (RetryButton) {
				RetryButton.onClick.AddListener(() => {
					Next();
				});
			}
			
			// Photo Left Button
			if (PhotoLeftButton) {
				PhotoLeftButton.onClick.AddListener(() => {
					Left();
				});
			}
			
			// Photo Right Button
			if (PhotoRightButton) {
				PhotoRightButton.onClick.AddListener(() => {
					Right();
				});
			}
		}

		#endregion
		
		#region MenuState
		
		public override void StateEnter() {
			base.StateEnter();
			
			// Analytics.
			GoogleAnalytics.Client.SendScreenHit("share");

			// Everyplay.
			if (Settings.Values.Everyplay == true && Everyplay.IsRecordingSupported()) {
				// Plays back only when the setting is on and recording is supported on this
				// device.
				Everyplay.PlayLastRecording();
			}

			// Arrows start hidden and are turned on by the loop below once a card is spawned, so
			// with no screenshots they stay hidden.
			if (PhotoLeftButton) {
				PhotoLeftButton.gameObject.SetActive(false);
			}
			
			if (PhotoRightButton) {
				PhotoRightButton.gameObject.SetActive(false);
			}

			if (PhotoPrefab) {
				// Spawn a photo prefab as a child for each score event that contains a screenshot.
				foreach (ScoreEvent scoreEvent in LevelScore.Instance.Events) {
					if (scoreEvent.Screenshot != null) {
						GameObject photoObject = Instantiate<GameObject>(PhotoPrefab);
						// SetParent with false keeps the prefab's local layout instead of its
						// world position.
						photoObject.transform.SetParent(PhotoParent, false);
						// Random photo tilt.
						photoObject.transform.localRotation = Quaternion.AngleAxis(
							UnityEngine.Random.Range(-10.0f, 10.0f), Vector3.forward);

						ScorePhoto scorePhoto = photoObject.GetComponent<ScorePhoto>();
						scorePhoto.Initialize(scoreEvent);

						if (PhotoLeftButton) {
							PhotoLeftButton.gameObject.SetActive(true);
						}
						
						if (PhotoRightButton) {
							PhotoRightButton.gameObject.SetActive(true);
						}
					}
				}
			}
			
			// Clear the photo album.
			PhotoAlbum.Instance.ClearCameras();
		}

		public override void StateUpdate() {
			base.StateUpdate();
			
			if (InTransition == true) {
				return;
			}

			if (InputWrapper.Instance.Forward == true) {
				Next();
			} else if (InputWrapper.Instance.Back == true) {
				Back();
			} else if (InputWrapper.Instance.Left == true) {
				Left();
			} else if (InputWrapper.Instance.Right == true) {
				Right();
			}
		}
		
		public override void StateExit() {
			base.StateExit();
			
			// Dump photos in editor
			if (Application.isEditor == true) {
				PhotoAlbum.Instance.DumpScreenshots();
			}
			
			// Clear the photo parent.
			if (PhotoParent && PhotoParent.childCount > 0) {
				// Destroy takes effect at the end of the frame, so childCount stays the same
				// during the loop and every child is reached by index.
				for (int i = 0; i < PhotoParent.childCount; i++) {
					Destroy(PhotoParent.GetChild(i).gameObject);
				}
			}

			PhotoAlbum.Instance.ClearScreenshots();
		}

		#endregion
		
		#region Methods

		private void Next() {
			GameMenu.Instance.Loading<IntroScreen>(LevelParent.Instance.LoadedLevel.Info.Instance.SceneName);
		}
		
		private void Back() {
			GameMenu.Instance.Loading<MainScreen>(string.Empty);
			Social.SocialMenu.Instance.Show();
		}

		/// <summary>
		/// Moves the last child to the front of the order: cards A, B, C become C, A, B, leaving B
		/// last and so on top with its buttons shown.
		/// </summary>
		private void Left() {
			if (Time.time - lastChange < 0.2f) {
				return;
			}
			
			lastChange = Time.time;
			
			if (PhotoParent.childCount > 1) {
				Transform child = PhotoParent.GetChild(PhotoParent.childCount - 1);
				child.SetAsFirstSibling();
			}
		}

		/// <summary>
		/// The reverse of Left: A, B, C become B, C, A, bringing A to the top.
		/// </summary>
		private void Right() {
			if (Time.time - lastChange < 0.2f) {
				return;
			}
			
			lastChange = Time.time;
			
			if (PhotoParent.childCount > 1) {
				Transform child = PhotoParent.GetChild(0);
				child.SetAsLastSibling();
			}
		}

		#endregion
		
	}

}
