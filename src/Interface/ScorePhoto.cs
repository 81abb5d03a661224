/*
 * One captured score moment shown as a photo card. Initialize binds a score event: it builds a
 * sprite from the screenshot, sets the caption and wires the buttons, each share button raising
 * its matching event before calling the share helper, and the save button storing the image. Every
 * frame Update shows the share and save buttons only on the card that is last among its siblings,
 * and only on platforms that can use them.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using Crossing.Levels;
using cydarel.Utilities;

namespace Crossing.Interface {
	public class ScorePhoto : BaseBehavior {
		
		#region Events

		public SafeEvent<ScorePhoto> OnClick = new SafeEvent<ScorePhoto>();
		public SafeEvent<ScorePhoto> OnTwitterClick = new SafeEvent<ScorePhoto>();
		public SafeEvent<ScorePhoto> OnFacebookClick = new SafeEvent<ScorePhoto>();
		public SafeEvent<ScorePhoto> OnShareClick = new SafeEvent<ScorePhoto>();

		#endregion
		
		#region Inspector

		// Photo
		[InspectorCategory("Hierarchy")]
		public Image Photo;

		[InspectorCategory("Hierarchy")]
		public Text Text;
		
		// Buttons
		[InspectorCategory("Hierarchy")]
		public Button Button;
		
		[InspectorCategory("Hierarchy")]
		public Button TwitterButton;

		[InspectorCategory("Hierarchy")] 
		public Button FacebookButton;

		[InspectorCategory("Hierarchy")]
		public Button ShareButton;

		[InspectorCategory("Hierarchy")]
		public Button SaveButton;
		
		#endregion
		
		#region Variables

		/// <summary>
		/// The bound event; the share and save handlers read its text and screenshot at click time.
		/// </summary>
		public ScoreEvent ScoreEvent;
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Each call adds new listeners, so calling it twice on one card makes each click fire
		/// twice.
		/// </summary>
		public void Initialize(ScoreEvent scoreEvent) {
			ScoreEvent = scoreEvent;
			
			// Photo
			if (Photo && scoreEvent.Screenshot) {
				// The sprite covers the whole texture with a centred pivot, and the fitter's ratio
				// is width over height, e.g. a 1920 by 1080 shot gives 1.78 so the image keeps its
				// shape.
				Photo.sprite = Sprite.Create(scoreEvent.Screenshot,
					new Rect(0.0f, 0.0f, scoreEvent.Screenshot.width, scoreEvent.Screenshot.height), Vector2.one * 0.5f);

				AspectRatioFitter fitter = Photo.GetComponent<AspectRatioFitter>();
				fitter.aspectRatio = (float)scoreEvent.Screenshot.width / scoreEvent.Screenshot.height;
			}

			// Text
			if (Text) {
				Text.text = scoreEvent.Text;
			}
			
			// Button
			if (Button) {
				Button.onClick.AddListener(() => {
					OnClick.Invoke(this);
				});
			}
			
			// Twitter Button
			if (TwitterButton) {
				TwitterButton.onClick.AddListener(() => {
					// The event fires before the share call.
					OnTwitterClick.Invoke(this);
					UM_ShareUtility.TwitterShare(ScoreEvent.Text, ScoreEvent.Screenshot);
				});
			}

			// Facebook Button
			if (FacebookButton) {
				FacebookButton.onClick.AddListener(() => {
					OnFacebookClick.Invoke(this);
					UM_ShareUtility.FacebookShare(ScoreEvent.Text, ScoreEvent.Screenshot);
				});
			}
			
			// Share Button
			if (ShareButton) {
				ShareButton.onClick.AddListener(() => {
					OnShareClick.Invoke(this);
					UM_ShareUtility.ShareMedia(Application.productName, ScoreEvent.Text, ScoreEvent.Screenshot);
				});
			}
			
			// Save Button
			// http://answers.unity3d.com/questions/496614/c-save-screenshot-to-device-c-works-in-editor-no.html
			if (SaveButton) {
				SaveButton.onClick.AddListener(() => {
					// On WebGL the PNG goes to the browser instead of disk: it is base64-encoded
					// into a data URI and opened in a new tab through page script.
					if (Application.platform == RuntimePlatform.WebGLPlayer) {
						var bytes = ScoreEvent.Screenshot.EncodeToPNG();
						var dataUri = "data:image/png;base64," + Convert.ToBase64String(bytes);
						var eval = string.Format("window.open('{0}', '_blank')", dataUri);

						Application.ExternalEval(eval);
					} else  {
						// Elsewhere the PNG is written to the app's persistent data folder, named
						// by the current tick count.
						var bytes = ScoreEvent.Screenshot.EncodeToPNG();
						
						System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + DateTime.Now.Ticks + ".png", bytes);
					}
				});
			}
		}
		
		#endregion
		
		#region Unity Methods
		
		void Update() {
			// Only the last sibling, which Unity UI draws on top of the others, shows its buttons;
			// share buttons need a mobile platform, and the save button needs WebGL, a Windows or
			// macOS player or editor, or a Linux player.
			bool lastPhoto = transform.GetSiblingIndex() == transform.parent.childCount - 1;
			
			bool mobile = Application.isMobilePlatform;
			bool web = Application.platform == RuntimePlatform.WebGLPlayer;
			bool save = Application.platform == RuntimePlatform.WindowsPlayer ||
			            Application.platform == RuntimePlatform.WindowsEditor ||
			            Application.platform == RuntimePlatform.OSXPlayer ||
			            Application.platform == RuntimePlatform.OSXEditor ||
			            Application.platform == RuntimePlatform.LinuxPlayer;

			if (TwitterButton) {
				TwitterButton.gameObject.SetActive(lastPhoto && mobile);
			}
			
			if (FacebookButton) {
				FacebookButton.gameObject.SetActive(lastPhoto && mobile);
			}

			if (ShareButton) {
				ShareButton.gameObject.SetActive(lastPhoto && mobile);
			}

			if (SaveButton) {
				SaveButton.gameObject.SetActive(lastPhoto && (web || save));
			}
		}
			
		#endregion
		
	}

}
