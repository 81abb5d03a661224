namespace Crossing.Interface
{
	/// <summary>
	/// How the player drives; every type but Keyboard shows the touch controls.
	/// </summary>
	public enum InputType
	{
		Keyboard,
		Mouse,
		Touch
	}
}
