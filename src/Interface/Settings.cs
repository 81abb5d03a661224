using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Crossing.Interface
{
	/// <summary>
	/// The player's settings, kept as JSON in the persistent data folder.
	/// </summary>
	public static class Settings
	{
		private static SettingsValues values;

		/// <summary>
		/// Loaded on first use.
		/// </summary>
		public static SettingsValues Values
		{
			get
			{
				if (values == null)
				{
					Load();
				}
				return values;
			}
		}

		private static string FilePath { get { return Application.persistentDataPath + "/settings.json"; } }

		/// <summary>
		/// Reads the file, or takes the defaults without one, and applies the shadow quality.
		/// </summary>
		public static void Load()
		{
			values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<SettingsValues>(File.ReadAllText(FilePath)) : null;
			if (values == null)
			{
				values = new SettingsValues();
			}

			QualitySettings.SetQualityLevel(values.ShadowQuality, true);
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}

	/// <summary>
	/// The stored settings with their defaults.
	/// </summary>
	[Serializable]
	public class SettingsValues
	{
		public InputType InputType = Application.isMobilePlatform ? InputType.Touch : InputType.Keyboard;
		public bool Everyplay;
		public int ShadowQuality = QualitySettings.GetQualityLevel();
		public bool Antialiasing = true;
		public bool AmbientOcclusion = true;
		public bool DepthOfField = true;
		public bool Tonemapping = true;
		public bool MotionBlur = true;
	}
}
