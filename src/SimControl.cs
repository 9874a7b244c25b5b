/*
 * The channels of the pilot's transmitter as the virtual parts read them: the four stick axes in
 * Controller's order, the collective pitch, and the idle-up and throttle-hold switches (1 when on).
 */
public class SimControl
{
	public const float AXIS_AILERON = 1;
	public const float AXIS_ELEVATOR = 2;
	public const float AXIS_THROTLE = 3;
	public const float AXIS_RUDDER = 4;
	public const float AXIS_PITCH = 5;
	public const float AXIS_IDLEUP = 6;
	public const float AXIS_THROTLE_HOLD = 7;
}
