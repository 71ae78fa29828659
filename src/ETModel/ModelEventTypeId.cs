/*
 * String ids for joystick input and SDK message events; each value equals its constant's name.
 */
namespace ETModel
{
	public class ModelEventTypeId
	{
		
		public const string UI_JOYSTICK_DOWN = "UI_JOYSTICK_DOWN";
		public const string UI_JOYSTICK_UP = "UI_JOYSTICK_UP";
		public const string UI_JOYSTICK_VALUE = "UI_JOYSTICK_VALUE";

		public const string SDK_MESSAGE = "SDK_MESSAGE";
	}
}
