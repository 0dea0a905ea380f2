// Small replacement for the InControl input plug-in, not InControl itself: pads that the host
// fills and presses, and that keep the rumble values they are given.
using System.Collections.Generic;

namespace InControl
{
	public class InputControl
	{
		public float Value;
		public bool IsPressed;
		public bool WasPressed;

		// WasPressed holds only in the frame the control goes down.
		public void Set(bool pressed)
		{
			WasPressed = pressed && !IsPressed;
			IsPressed = pressed;
		}
	}

	public class InputDevice
	{
		public readonly InputControl LeftStickX = new InputControl(), LeftStickY = new InputControl();
		public readonly InputControl RightStickX = new InputControl(), RightStickY = new InputControl();
		public readonly InputControl LeftBumper = new InputControl(), RightBumper = new InputControl();
		public readonly InputControl DPadLeft = new InputControl(), DPadRight = new InputControl();
		public float LeftMotor, RightMotor;

		public InputControl[] Controls => new[] { LeftStickX, LeftStickY, RightStickX, RightStickY, LeftBumper, RightBumper, DPadLeft, DPadRight };

		public void Vibrate(float leftMotor, float rightMotor)
		{
			LeftMotor = leftMotor;
			RightMotor = rightMotor;
		}

		public void StopVibration() => Vibrate(0f, 0f);
	}

	public static class InputManager
	{
		public static readonly List<InputDevice> Devices = new List<InputDevice>();

		internal static void EndFrame()
		{
			foreach (InputDevice d in Devices)
				foreach (InputControl c in d.Controls) c.WasPressed = false;
		}
	}
}
