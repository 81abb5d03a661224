namespace Crossing.Levels.Traffic
{
	/// <summary>
	/// Where on a car an attachment goes.
	/// </summary>
	public enum AttachmentSlot
	{
		Hat
	}
}
